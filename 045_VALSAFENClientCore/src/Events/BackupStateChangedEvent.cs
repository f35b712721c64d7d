/*
 * Argument-less bus event; subscribers register a plain Action.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupStateChangedEvent : Event
    {
    }
}
