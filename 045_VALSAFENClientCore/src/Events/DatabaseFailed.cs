/*
 * Bus event raised with two strings to Action<string, string> subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class DatabaseFailed : Event<string, string>
    {
    }
}
