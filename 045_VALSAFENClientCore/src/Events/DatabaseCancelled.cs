/*
 * Bus event raised with a single string to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class DatabaseCancelled : Event<string>
    {
    }
}
