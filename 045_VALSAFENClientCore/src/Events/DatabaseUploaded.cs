/*
 * Bus event raised with a string and two longs to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class DatabaseUploaded : Event<string, long, long>
    {
    }
}
