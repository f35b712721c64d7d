/*
 * Declares an event-bus event type whose payload is a single long value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class BytesUploaded : Event<long> { }
}
