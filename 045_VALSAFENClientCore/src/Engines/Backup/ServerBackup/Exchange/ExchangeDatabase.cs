/*
 * Models an Exchange database for server backup: it sets the "edb" and "log" file extensions,
 * refreshes this database's actual backup dates through the helper before the full-or-incremental
 * decision, and limits the incremental period.
 */
using System;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    public class ExchangeDatabase : ServerDatabase
    {
        private readonly IDatabaseHelper _databaseHelper;

        public ExchangeDatabase(string name, string id, IExchangeDatabaseHelper databaseHelper,
            short fullBackupEvery = 30, short incBackupEvery = 2)
            : base(name, id, fullBackupEvery, incBackupEvery)
        {
            // A null helper is rejected here because IsFullBackup calls it on every use.
            Guard.AgainstNull(databaseHelper, nameof(databaseHelper));
            _databaseHelper = databaseHelper;
        }

        public override string MainFileExtension => "edb";

        public override string LogFileExtension => "log";

        public bool CircularLoggingEnabled { get; set; }

        public override bool IsFullBackup(BackupType backupType)
        {
            // Refreshing the dates first lets the base decision use current values.
            _databaseHelper.SetActualBackupDates(new[] { this });
            return base.IsFullBackup(backupType);
        }

        protected override void ValidateIncBackupEveryValue(short value)
        {
            // The accepted range is 1 to FullBackupEvery, so with FullBackupEvery 30, values 0 and
            // 31 throw while 30 passes.
            if (value <= 0 || value > FullBackupEvery)
            {
                throw new ArgumentException(Resources.ExchangeDatabase_SetIncBackupEveryValue_Incremental_backup_period_must_be_smaller_than_full_backup_period);
            }
        }
    }
}
