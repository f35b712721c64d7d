/*
 * Keeps the network shares a user has registered in tbl_networkConnection, each tagged with a
 * connection type. Load turns rows back into NetworkConnection objects, unprotecting the stored
 * password, and returns them sorted by remote name. Save inserts rows; Remove and RemoveAll delete
 * them by address and type; Contains checks whether an address is already present. Every method is
 * scoped to the user name passed in. The database handle is taken once in the constructor.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Net;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.DB.Repositories
{

    public class NetworkConnectionRepository : INetworkConnectionRepository
    {
        /// <summary>
        /// Obtained from DB.Config() when the repository is built and used by every method
        /// afterwards.
        /// </summary>
        private readonly IDatabase db;

        public NetworkConnectionRepository()
        {
            this.db = VALSAFEN.Client.Core.DB.DB.Config();
        }

        #region INetConnectionRepository

        /// <summary>
        /// A null or empty user name throws. NetworkConnectionType.All skips the type filter and
        /// returns the user's connections of every type.
        /// </summary>
        public List<NetworkConnection> Load(string username, NetworkConnectionType netConnectionType)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            List<NetworkConnection> list = new List<NetworkConnection>();

            IEnumerable<DatabaseRow> result;

            if (netConnectionType == NetworkConnectionType.All)
            {
                result = db.ExecuteQuery(
                    "SELECT netaddress, login, pwd FROM tbl_networkConnection WHERE tUsername = ? ",
                    username
                );
            }
            else
            {
                result = db.ExecuteQuery(
                    "SELECT netaddress, login, pwd FROM tbl_networkConnection WHERE tUsername = ? AND networkConnectionType = ?",
                    username, netConnectionType
                );
            }

            foreach (DatabaseRow row in result)
            {
                // The pwd column holds the protected form and is passed through
                // ProtectString.Unprotect before the credential is built, so callers get a usable
                // password.
                NetworkCredential nc = new NetworkCredential(row.As<string>("login"), ProtectString.Unprotect(row.As<string>("pwd")));
                NetworkConnection networkConnection = new NetworkConnection(
                    row.As<string>("netaddress"),
                    nc
                );

                list.Add(networkConnection);
            }

            //sort by RemoteName ascending
            list.Sort((NetworkConnection n1, NetworkConnection n2) =>
            {
                // Ordinal, case-insensitive comparison, so addresses differing only in case sort
                // next to each other regardless of culture.
                return String.Compare(n1.RemoteName, n2.RemoteName, StringComparison.OrdinalIgnoreCase);
            });
            return list;
        }

        /// <summary>
        /// Plain INSERT: every call adds a row, and duplicates are not checked here. The password
        /// column receives connection.PasswordEncrypted, the value Load later unprotects. When no
        /// type is given, it defaults to OnlineBackupNetConnection.
        /// </summary>
        public void Save(NetworkConnection connection, string username, NetworkConnectionType netConnectionType = NetworkConnectionType.OnlineBackupNetConnection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            db.ExecuteNonQuery("INSERT INTO tbl_networkConnection (tUsername, netaddress, login, pwd, networkConnectionType) VALUES (?, ?, ?, ?, ?)",
                username,
                connection.RemoteName,
                connection.Login,
                connection.PasswordEncrypted,
                netConnectionType);
        }

        /// <summary>
        /// Deletes every row of this user with the exact address and type; an address stored under
        /// another type is kept.
        /// </summary>
        public void Remove(string netAddress, string username, NetworkConnectionType netConnectionType)
        {
            Guard.AgainstNullOrEmpty(netAddress, "netAddress");
            Guard.AgainstNullOrEmpty(username, "username");

            db.ExecuteNonQuery(
                "DELETE FROM tbl_networkConnection WHERE tUsername = ? AND netaddress = ? AND networkConnectionType = ?",
                username,
                netAddress,
                netConnectionType
            );
        }

        /// <summary>
        /// Clears one connection type for the user and leaves the other types intact.
        /// </summary>
        public void RemoveAll(string username, NetworkConnectionType netConnectionType)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            db.ExecuteNonQuery("DELETE FROM tbl_networkConnection WHERE tUsername = ? AND networkConnectionType = ?", username, netConnectionType);
        }

        /// <summary>
        /// Requires an exact address match. In addition, the NOT LIKE clause drops rows matching
        /// the given address followed by a backslash and further text.
        /// </summary>
        public bool Contains(string netAddress, string username, NetworkConnectionType netConnectionType)
        {
            if (string.IsNullOrEmpty(netAddress))
            {
                throw new ArgumentNullException("netAddress");
            }

            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            long count = db.ExecuteScalar<long>(
                "SELECT COUNT(*) FROM tbl_networkConnection WHERE tUsername = ? AND netaddress = ? AND networkConnectionType = ? AND netaddress NOT LIKE ?",
                username,
                String.Format("{0}", netAddress),
                netConnectionType,
                String.Format(@"{0}\%", netAddress)
            );

            return count > 0;
        }

        #endregion
    }

}
