/*
 * Bus event carrying a BaremetalBackupProgress value to each subscriber.
 */
using VALSAFEN.Client.Core.Engines.Backup.BareMetal;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class BaremetalBackupProgressEvent : Event<BaremetalBackupProgress>
    {
    }
}
