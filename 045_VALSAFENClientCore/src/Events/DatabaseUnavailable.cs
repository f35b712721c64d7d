/*
 * Bus event raised with a single string to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class DatabaseUnavailable : Event<string>
    {
    }
}
