/*
 * Event-bus event type named BytesUploaded; its payload is a long.
 */
namespace DorbeVex.ObraLio.Events
{
    public class BytesUploaded : VALSAFEN.Client.Core.Events.EventBus.Event<long> {}
}
