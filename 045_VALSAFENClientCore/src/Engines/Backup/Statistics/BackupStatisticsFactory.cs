/*
 * Picks the statistics tracker for a backup type: database tracking for the VSS SQL and Exchange
 * flags, bare-metal tracking for Baremetal, and online tracking otherwise. The result is then cast
 * to OnlineBackupStatistics to record the type.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class BackupStatisticsFactory : IBackupStatisticsFactory
	{
		public IBackupStatistics Create(BackupType type, IEventBus bus, bool isCanceled)
		{
			IBackupStatistics statistics;
			// Database flags are checked first, so a type that carries both VSSSqlBackup and
			// Baremetal gets DatabaseBackupStatistics.
			if (type.HasAny(BackupType.VSSSqlBackup | BackupType.VSSExchangeBackup | BackupType.VSSAllSqlInSinglePass))
			{
				statistics = new DatabaseBackupStatistics(bus, isCanceled);
			}
			else if (type.HasAll(BackupType.Baremetal))
			{
				statistics = new BaremetalBackupStatistics(bus, isCanceled);
			}
			else
			{
				statistics = new OnlineBackupStatistics(bus, isCanceled);
			}
			((OnlineBackupStatistics)statistics).BackupType = type;
			return statistics;
		}
	}
}
