/*
 * Answers SQL Server questions about one Core.ServerDatabase: when its last backup finished, and
 * whether the configured login holds the sysadmin, db_owner or db_backupoperator role. Each query
 * gets a ServerConnection from GetServerConnection, which resolves the instance name and
 * credentials and asks ServerConnectionFactory to create the object. It then connects, runs one
 * scalar query and disconnects in a finally block. Only GetLastBackupTime is reached through
 * IMsSqlDatabaseHelper and the lazily created shared Instance; the role checks are static.
 */
using System;
using System.IO;
using Microsoft.SqlServer.Management.Common;
using Core = VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using Secure = VALSAFEN.Client.Core.Secure;
using SysLog = System.SysLog;


namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    public class MsSqlDatabaseHelper : IMsSqlDatabaseHelper
    {
        /// <summary>
        /// Lock taken only by the Instance getter while it creates the shared helper.
        /// </summary>
        private static readonly object SyncRoot = new Object();
        private static IMsSqlDatabaseHelper _instance;
        /// <summary>
        /// GetServerConnection compares the instance name to this, ignoring case, and replaces a
        /// match with the local machine name.
        /// </summary>
        public const string DefaultServerName = "MSSQLSERVER";

        /// <summary>
        /// Returns the finish time of the newest row in msdb.dbo.backupset for this database, or
        /// DateTime.MinValue when the query yields no row. With fullDatabaseBackupOnly only rows of
        /// type 'D' count; otherwise every backup type does.
        /// </summary>
        public DateTime GetLastBackupTime(Core.ServerDatabase database, bool fullDatabaseBackupOnly)
        {
            DateTime lastBackupTime = DateTime.MinValue;
            ServerConnection serverConnection = null;
            try
            {
                serverConnection = GetServerConnection(database);

                string dbName = database.DatabaseID;

                // Single quotes in the name are doubled so the name stays inside the string
                // literal: a database named O'Hara is queried as 'O''Hara'. A null DatabaseID
                // formats as an empty name.
                string commandText =
                    String.Format(
                        "SELECT TOP 1 backup_finish_date FROM msdb.dbo.backupset WHERE database_name='{0}' {1} ORDER BY backup_finish_date DESC",
                        dbName?.Replace("'", "''"), fullDatabaseBackupOnly ? " AND type='D' " : "");
                serverConnection.Connect();
                var executeScalar = serverConnection.ExecuteScalar(commandText);
                if (executeScalar != null)
                    lastBackupTime = (DateTime)executeScalar;
            }
            catch (FileNotFoundException fnfe)
            {
                // A missing assembly whose message names Microsoft.SqlServer is reported as a
                // SystemException carrying a resource text that asks the user to install the
                // management objects.
                if (fnfe.Message.Contains("Microsoft.SqlServer."))
                    throw new SystemException(VALSAFEN.Client.Core.Properties.Resources.MsSqlDatabaseHelper_GetLastBackupTime_Could_t_find_part_of_Server_2012_Shared_Management_Objects__Please_install_and_restart_application_and_Offsite_Online_Backup_Service_);
            }
            catch (Exception e)
            {
                // Any other error is logged and rethrown unchanged, and the finally block still
                // disconnects.
                SysLog.Warn(e, "Unexpected error during GetLastBackupTime");
                throw;
            }
            finally
            {
                // The null-conditional call covers the case where GetServerConnection threw before
                // serverConnection was assigned.
                serverConnection?.Disconnect();
            }
            return lastBackupTime;
        }

        /// <summary>
        /// Check that the connected login has the sysadmin server role
        /// </summary>
        /// <param name="database">Db to use connection</param>
        public static bool IsServerSysAdmin(Core.ServerDatabase database)
        {
            // Created outside the try block, so a failure here propagates with no connection left
            // to disconnect.
            var serverConnection = GetServerConnection(database);
            try
            {
                serverConnection.Connect();
                var executeScalar = serverConnection.ExecuteScalar("select is_srvrolemember('sysadmin');");
                var result = false;
                // is_srvrolemember gives 1 for a member, so the result is true only for a scalar
                // equal to 1; a null scalar leaves it false.
                if (executeScalar != null)
                    result = (int)executeScalar == 1;

                return result;
            }
            finally
            {
                serverConnection?.Disconnect();
            }
        }

        /// <summary>
        /// Check that the connected user has the db_owner role
        /// </summary>
        /// <param name="database">Db to use connection</param>
        public static bool IsDbOwner(Core.ServerDatabase database)
        {
            var serverConnection = GetServerConnection(database);
            try
            {
                serverConnection.DatabaseName = database.DatabaseID;
                serverConnection.Connect();
                // is_rolemember is evaluated in the connection's current database, which is set
                // to the target database above.
                var executeScalar = serverConnection.ExecuteScalar("select is_rolemember('db_owner');");
                var result = false;
                if (executeScalar != null)
                    result = (int)executeScalar == 1;

                return result;
            }
            finally
            {
                serverConnection?.Disconnect();
            }
        }

        /// <summary>
        /// Check that the connected user has the db_backupoperator role
        /// </summary>
        /// <param name="database">Db to use connection</param>
        public static bool IsDbBackupoperator(Core.ServerDatabase database)
        {
            var serverConnection = GetServerConnection(database);
            try
            {
                // As in IsDbOwner, the database is set before Connect so that is_rolemember checks
                // membership in the target database.
                serverConnection.DatabaseName = database.DatabaseID;
                serverConnection.Connect();
                var executeScalar = serverConnection.ExecuteScalar("select is_rolemember('db_backupoperator');");
                var result = false;
                if (executeScalar != null)
                    result = (int)executeScalar == 1;

                return result;
            }
            finally
            {
                serverConnection?.Disconnect();
            }
        }



        public static ServerConnection GetServerConnection(Core.ServerDatabase database)
        {
            // For example, MSSQLSERVER in any case becomes the machine name, a named instance
            // SQLEXPRESS becomes .\SQLEXPRESS, and any other name is used as given.
            string instanceName = database.InstanceName;
            if (instanceName.Equals(DefaultServerName, StringComparison.OrdinalIgnoreCase))
                instanceName = Environment.MachineName;
            else if (database.ServerUnit.IsNamedInstance)
                instanceName = ".\\" + instanceName;

            // Windows authentication uses the process identity. Otherwise the stored user and
            // password are passed; a single space is substituted when either is null, and the
            // password is decrypted with ProtectString.Unprotect first.
            if (database.WindowsAuthorizationUsed)
                return ServerConnectionFactory.GetConnection(instanceName);
            else
            {
                string user = database.User ?? " ";
                string password = database.Password == null ? " " : Secure.ProtectString.Unprotect(database.Password);
                return ServerConnectionFactory.GetConnection(instanceName, user, password);
            }
        }

        /// <summary>
        /// Protected, so code outside the class hierarchy obtains the helper through Instance.
        /// </summary>
        protected MsSqlDatabaseHelper()
        {
        }

        public static IMsSqlDatabaseHelper Instance
        {
            get
            {
                // Double-checked creation: the unlocked test skips the lock once the helper
                // exists. The second test inside the lock stops two threads that both saw null
                // from each creating a helper.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = new MsSqlDatabaseHelper();
                    }
                }
                return _instance;
            }
        }
    }
}
