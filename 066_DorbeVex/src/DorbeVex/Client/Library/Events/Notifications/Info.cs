/*
 * Event-bus notification event type whose payload type argument is string.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.Notifications
{
    public class Info : Event<string>
    {
        public Info()
        {
        }
    }
}
