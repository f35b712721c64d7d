using System.IO;
using IDatabase = VALSAFEN.Client.Core.DB.IDatabase;
using Database = VALSAFEN.Client.Core.DB.Database;
using SqliteDatabaseAdapter = VALSAFEN.Client.Core.DB.SqliteDatabaseAdapter;
using SqliteDatabaseFactory = VALSAFEN.Client.Core.DB.SqliteDatabaseFactory;
using Account = VALSAFEN.Client.Core.AccountManagement.User.Account;
using ApplicationSettings = VALSAFEN.Client.Core.Settings.ApplicationSettings;
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Where an account's <c>ProtectFile.db</c> lives on this machine and how to open it.
    /// </summary>
    /// <remarks>
    /// The file name is owned by <see cref="SqliteDatabaseFactory.ProtectDbFilePath"/>; this class
    /// must not re-derive it.
    /// </remarks>
    public static class MigrationProtectDatabase
    {
        /// <summary>
        /// Opens the account's <c>ProtectFile.db</c>, or <see langword="null"/> when there is
        /// none.
        /// </summary>
        /// <remarks>
        /// A null return is normal, not an error: nothing has been backed up on this machine yet.
        /// </remarks>
        public static IDatabase For(Account account)
        {
            Guard.AgainstNull(account, "account");

            string path = PathFor(account);
            // A missing file gives null rather than creating an empty database at that path.
            if (!File.Exists(path))
                return null;

            return new Database(new SqliteDatabaseAdapter(path));
        }

        /// <summary>
        /// The full path to the account's <c>ProtectFile.db</c>. The file may not exist.
        /// </summary>
        public static string PathFor(Account account)
        {
            Guard.AgainstNull(account, "account");

            // Only the common application data folder and the user name take part in the path.
            SqliteDatabaseFactory factory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder) { UserName = account.Login };
            // The file name comes from the factory alone, so a change there moves every reader of
            // the cache with it.
            return factory.ProtectDbFilePath;
        }
    }
}
