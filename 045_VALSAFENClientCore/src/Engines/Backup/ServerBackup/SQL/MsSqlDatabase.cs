using System;
using System.IO;
using Microsoft.SqlServer.Management.Smo;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Properties;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    /// <summary>
    /// Represents MS SQL database logic and behavior.
    /// </summary>
    public class MsSqlDatabase : ServerDatabase
    {
        private readonly IMsSqlDatabaseHelper _databaseHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsSqlDatabase"/> class.
        /// </summary>
        /// <param name="name">The database name.</param>
        /// <param name="id">The database id.</param>
        /// <param name="fullBackupEvery">Full backup recurrence</param>
        /// <param name="incBackupEvery">Incremental backup each n days</param>
        /// <param name="databaseHelper">Database helper interface.</param>
        public MsSqlDatabase(string name, string id, short fullBackupEvery = 30, short incBackupEvery = 2, IMsSqlDatabaseHelper databaseHelper = null)
            : base(name, id, fullBackupEvery, incBackupEvery)
        {
            // Tests can pass in their own helper; otherwise the shared instance is used.
            _databaseHelper = databaseHelper ?? MsSqlDatabaseHelper.Instance;
        }

        /// <summary>
        /// Gets the database main file extension.
        /// </summary>
        public override string MainFileExtension
        {
            get { return @"mdf"; }
        }

        /// <summary>
        /// Gets the database log file extension.
        /// </summary>
        public override string LogFileExtension
        {
            get { return @"ldf"; }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // The result has two backslashes between the parent name and the database name.
            return parent.Name + "\\\\" + Name;
        }

        /// <summary>
        /// Determines whether [is full backup] [the specified specified backup type].
        /// </summary>
        ///
        /// <returns>
        /// true if [is full backup] [the specified specified backup type]; otherwise, false.
        /// </returns>
        /// <param name="backupType">The backup type.</param>
        public override bool IsFullBackup(BackupType backupType)
        {
            try
            {
                // Both server dates are refreshed before the base class decides, so the decision
                // uses current server history.
                FullBackupDateFromServer = _databaseHelper.GetLastBackupTime(this, true);
                IncrementalBackupDateFromServer = _databaseHelper.GetLastBackupTime(this, false);
            }
            catch (FileNotFoundException ex)
            {
                // A missing SQL Server management assembly is turned into a readable message; any
                // other FileNotFoundException is swallowed, and the decision then uses the dates
                // that were already there.
                if (ex.Message.Contains("Microsoft.SqlServer."))
                {
                    throw new SystemException(Resources.MsSqlDatabaseHelper_GetLastBackupTime_Could_t_find_part_of_Server_2012_Shared_Management_Objects__Please_install_and_restart_application_and_Offsite_Online_Backup_Service_);
                }
            }

            return base.IsFullBackup(backupType);
        }

        /// <summary>
        /// Validate incremental backup time interval
        /// </summary>
        /// <param name="value">time interval in days</param>
        protected override void ValidateIncBackupEveryValue(short value)
        {
            // The differential interval must be between 1 and the full backup interval, inclusive.
            if (value <= 0 || value > FullBackupEvery)
                throw new ArgumentException(Resources.MsSqlDatabase_SetIncBackupEveryValue_Differential_backup_period_must_be_smaller_than_full_backup_period);
        }
    }
}
