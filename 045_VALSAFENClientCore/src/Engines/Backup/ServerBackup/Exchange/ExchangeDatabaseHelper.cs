using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// What the Exchange server tells about its mailbox databases: their last full and incremental
    /// backups, circular logging, recovery databases and failed copies. A database is matched by
    /// its GUID or, failing that, by its .edb path.
    /// </summary>
    public class ExchangeDatabaseHelper : IExchangeDatabaseHelper
    {
        private readonly Func<IExchangeRemotePowerShell> _newPowerShell;

        public ExchangeDatabaseHelper(WindowsCredentials credentials)
            : this(() => new ExchangeRemotePowerShell(credentials))
        {
        }

        public ExchangeDatabaseHelper(Func<IExchangeRemotePowerShell> newPowerShell)
        {
            _newPowerShell = Guard.AgainstNull(newPowerShell, nameof(newPowerShell));
        }

        /// <summary>
        /// Returns the databases the server no longer has. A date the server does not give leaves
        /// the one known before.
        /// </summary>
        public IEnumerable<ServerDatabase> SetActualBackupDates(IEnumerable<ServerDatabase> exchangeDatabases)
        {
            var missing = new List<ServerDatabase>();
            if (exchangeDatabases == null)
                return missing;

            List<PSObject> found;
            using (var shell = _newPowerShell())
                found = shell.GetMailboxDatabases().ToList();

            foreach (var db in exchangeDatabases)
            {
                var ps = found.FirstOrDefault(item => Matches(ToObj(item), db));
                if (ps == null)
                {
                    missing.Add(db);
                    continue;
                }

                if (ps.Properties["LastFullBackup"]?.Value is DateTime full)
                    db.FullBackupDateFromServer = full;
                if (ps.Properties["LastIncrementalBackup"]?.Value is DateTime incremental)
                    db.IncrementalBackupDateFromServer = incremental;
            }

            return missing;
        }

        public IEnumerable<PSExchangeObj> GetMsExchangeDatabasesPS()
        {
            using (var shell = _newPowerShell())
                return shell.GetMailboxDatabases().Select(ToObj).ToList();
        }

        public bool SetPowerShellDetails(PSExchangeObj[] powerShellDetails, ServerDatabase db)
        {
            var details = (powerShellDetails ?? new PSExchangeObj[0]).FirstOrDefault(item => Matches(item, db));
            if (details == null)
                return false;

            db.IsRecoveryDB = details.Recovery;
            if (db is ExchangeDatabase exchangeDatabase)
                exchangeDatabase.CircularLoggingEnabled = details.CircularLoggingEnabled;
            return true;
        }

        public bool IsDatabaseInFailedAndSuspendedState(string dbName)
        {
            using (var shell = _newPowerShell())
                return shell.IsDatabaseInFailedAndSuspendedState(dbName);
        }

        private static bool Matches(PSExchangeObj item, ServerDatabase db)
        {
            return string.Equals(item.Guid, db.DatabaseID, StringComparison.OrdinalIgnoreCase)
                   || (!string.IsNullOrEmpty(item.EdbFilePath) && string.Equals(item.EdbFilePath, db.DatabaseFile, StringComparison.OrdinalIgnoreCase));
        }

        private static PSExchangeObj ToObj(PSObject ps)
        {
            return new PSExchangeObj
            {
                Guid = Convert.ToString(ps.Properties["Guid"]?.Value),
                EdbFilePath = Convert.ToString(ps.Properties["EdbFilePath"]?.Value),
                CircularLoggingEnabled = ps.Properties["CircularLoggingEnabled"]?.Value is bool circular && circular,
                Recovery = ps.Properties["Recovery"]?.Value is bool recovery && recovery,
            };
        }
    }
}
