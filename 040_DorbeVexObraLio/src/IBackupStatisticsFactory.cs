/*
 * Declares a factory that builds backup statistics from a backup type, an event bus and a cancel
 * flag.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio
{
    public interface IBackupStatisticsFactory
    {
        IBackupStatistics Create(BackupType type, IEventBus bus, bool isCanceled);
    }
}
