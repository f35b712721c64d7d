/*
 * Creates a backup statistics object for a backup type, wired to an event bus and told whether the
 * backup is already canceled.
 */
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
    public interface IBackupStatisticsFactory
    {
        IBackupStatistics Create(BackupType type, IEventBus bus, bool isCanceled);
    }
}
