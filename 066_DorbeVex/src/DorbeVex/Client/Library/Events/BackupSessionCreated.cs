/*
 * Declares an event-bus event type whose payload is one IBackupSession instance.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class BackupSessionCreated : Event<IBackupSession> { }
}
