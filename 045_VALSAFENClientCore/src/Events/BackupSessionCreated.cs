/*
 * Bus event that hands subscribers the IBackupSession it is raised with.
 */
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupSessionCreated : Event<IBackupSession>
    {
    }
}
