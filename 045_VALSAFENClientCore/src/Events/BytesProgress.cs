/*
 * Bus event raised with a string and a long to Action<string, long> subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class BytesProgress : Event<string, long>
    {
    }
}
