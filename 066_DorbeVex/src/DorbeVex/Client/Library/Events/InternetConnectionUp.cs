/*
 * Event-bus event type with no payload, deriving from the non-generic Event.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class InternetConnectionUp : Event
    {
        
    }
}
