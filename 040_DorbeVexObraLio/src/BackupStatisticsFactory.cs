/*
 * Chooses the statistics collector for a backup: any type that includes the database, Oracle or
 * MongoDB flag gets DatabaseBackupStatistics, and everything else gets OnlineBackupStatistics,
 * both built with the event bus and cancel flag.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio
{
    public class BackupStatisticsFactory : IBackupStatisticsFactory
    {
        #region IBackupStatisticsFactory Members

        public IBackupStatistics Create(BackupType type, IEventBus bus, bool isCanceled)
        {
            IBackupStatistics statistics;
            if (type.HasAny(BackupType.BackupDatabase | BackupType.BackupOracleDb | BackupType.BackupMongoDb))
            {
                statistics = new DatabaseBackupStatistics(bus, isCanceled);
            }
            else
            {
                statistics = new OnlineBackupStatistics(bus, isCanceled);
            }
            ((OnlineBackupStatistics) statistics).BackupType = type;
            return statistics;
        }

        #endregion
    }
}
