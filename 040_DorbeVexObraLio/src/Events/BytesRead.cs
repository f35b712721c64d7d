/*
 * Event-bus event type named BytesRead; its payload is a long.
 */
namespace DorbeVex.ObraLio.Events
{
    public class BytesRead : VALSAFEN.Client.Core.Events.EventBus.Event<long> {}
}
