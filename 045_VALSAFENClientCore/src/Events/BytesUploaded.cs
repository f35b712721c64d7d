/*
 * Bus event raised with a single long value to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class BytesUploaded : Event<long>
    {
    }
}
