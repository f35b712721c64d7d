/*
 * Declares an event-bus event type whose payload is one BackupCompletedArgs value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class BackupCompleted : Event<BackupCompletedArgs> { }
}
