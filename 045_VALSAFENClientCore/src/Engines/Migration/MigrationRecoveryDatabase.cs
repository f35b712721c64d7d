/*
 * Opens the recovery database of an account through a SQLite database factory over the common
 * application data folder, scoped to the account's login. A new database object is built on each
 * call.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Settings;
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// The recovery database of an account.
    /// </summary>
    public static class MigrationRecoveryDatabase
    {
        public static IDatabase For(Account account)
        {
            Guard.AgainstNull(account, nameof(account));

            return new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder) { UserName = account.Login }
                .NewRecoverDatabase();
        }
    }
}
