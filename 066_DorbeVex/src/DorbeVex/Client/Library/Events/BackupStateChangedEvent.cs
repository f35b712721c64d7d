/*
 * Declares an event-bus event type on the non-generic Event base, with no type argument.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class BackupStateChangedEvent : Event { }
}
