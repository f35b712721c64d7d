/*
 * Event-bus event type whose payload type argument is the event class itself.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.MVP.Presenters
{
    public class OptionsFilterSavedEvent : Event<OptionsFilterSavedEvent>
    {
    }
}
