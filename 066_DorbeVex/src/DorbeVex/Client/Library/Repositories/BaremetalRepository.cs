/*
 * Decides from the BACKUP_HISTORY table whether the next backup must be full, and records each
 * finished backup in the same table. GetIsNeedToForceFullBackup reads the rows that
 * RegisterBackupAction inserts, and both reach the table through the inherited Db. Rows with
 * STATUS 'A' are excluded by the full-backup check and by the subqueries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.ClientShared;
using DorbeVex.ClientCore.Repositories;
using DorbeVex.Client.Library.Repositories;
using System.Data.Common;
using System.Reflection;
using VALSAFEN.Client.Core.Database.Sqlite;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Contracts;
using VALSAFEN.HelperObjects;
using VALSAFEN.Integration.Windows.Processes;
using VALSAFEN.SharedContext.Support;
using DorbeVex.Client.Library;
using DorbeVex.ClientCore.Context;
using DorbeVex.ClientCore.Databases;
using DorbeVex.ClientCore.Logic;
using DorbeVex.ClientCore.Services;
using DorbeVex.Contracts.Shared.Entities;
using DorbeVex.Contracts.Shared.Entities.Filesystem;
using DorbeVex.Contracts.Shared.Entities.Reports;
using DorbeVex.Contracts.Shared.Entities.SourceMetadata;
using DorbeVex.Contracts.Shared.Entities.SourceMetadata.VSS;
using DorbeVex.Contracts.Shared.Responses;
using DorbeVex.Contracts.Shared.ServerData;
using DorbeVex.Contracts.Shared.Settings;
using DorbeVex.Contracts.Shared.ValueTypes;
using AlphaVSS;
using AlphaVSS.Common;
using Microsoft.Win32;
using ObraLio.Contracts.Services;
using SourceInfo = DorbeVex.ClientCore.Repositories.SourceInfo;
using VolumeInfo = DorbeVex.ClientCore.Repositories.VolumeInfo;

namespace DorbeVex.Client.Library.Repositories
{
    public class BaremetalRepository : ConfigRepository
    {
        /// <summary>
        /// Logger for the declaring type, created once when the class is first used.
        /// </summary>
        private static readonly Operations.Logger.ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public BaremetalRepository()
        {

        }

        public bool GetIsNeedToForceFullBackup(string systemName, List<char> sourceVolumes, int maxIncrementalCount)
        {
            // Counts full backups not marked 'A' across the whole table, whatever their
            // SYS_NUMBER.
            var fullBackupsDB =
                Db.ExecuteQuery(
                    @"SELECT COUNT(SYS_NUMBER) AS COUNT 
                        FROM BACKUP_HISTORY 
                        WHERE STATUS != 'A' AND IS_FULL = 1");

            // A null or empty result, or a count of zero, means there is no full backup to build
            // on, so a full backup is forced.
            if (fullBackupsDB == null || fullBackupsDB.Count == 0 || (int)fullBackupsDB.First()["COUNT"] == 0)
            {
                return true;
            }

            // Each subquery yields the system's row only if that row is its latest non-'A' backup
            // and is incremental, or is its latest non-'A' full backup. The outer query then
            // counts every row with that SYS_NUMBER, with no status filter.
            var res = Db.ExecuteQuery(
                    @"SELECT COUNT(SYS_NUMBER) AS COUNT 
                                  FROM BACKUP_HISTORY
                                  WHERE BACKUP_HISTORY.SYS_NUMBER = (SELECT SYS_NUMBER FROM BACKUP_HISTORY WHERE IS_FULL = 0 AND STATUS != 'A' AND LAST_BACKUP_DATE = (SELECT MAX(LAST_BACKUP_DATE) FROM BACKUP_HISTORY WHERE STATUS != 'A' AND SYS_NUMBER = @SYS_NUMBER1)) OR BACKUP_HISTORY.SYS_NUMBER = ( SELECT SYS_NUMBER FROM BACKUP_HISTORY WHERE IS_FULL = 1 AND STATUS != 'A' AND LAST_BACKUP_DATE = ( SELECT MAX(LAST_BACKUP_DATE) FROM BACKUP_HISTORY WHERE IS_FULL = 1 AND STATUS != 'A' AND SYS_NUMBER = @SYS_NUMBER2 ) )",
                    systemName, systemName);

            // When the count comes back empty, no full backup is forced.
            if (res == null || res.Count == 0)
            {
                return false;
            }

            // For example, with maxIncrementalCount 5 a count of 6 returns true and a count of 5
            // returns false.
            return (int)res.First()["COUNT"] > maxIncrementalCount;
        }

        public void RegisterBackupAction(string systemName, DateTime backupDate, bool isFull)
        {
            // STATUS is not written here, so its value comes from the table definition.
            Db.ExecuteNonQuery("INSERT INTO BACKUP_HISTORY (SYS_NUMBER, LAST_BACKUP_DATE, IS_FULL)" +
                "VALUES(@SYS_NUMBER, @LAST_BACKUP_DATE, @IS_FULL)", systemName, backupDate, isFull);
        }
    }
}
