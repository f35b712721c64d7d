/*
 * Declares an event-bus event type whose payload is one BackupStartedArgs value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class BackupStarted : Event<BackupStartedArgs> { }
}
