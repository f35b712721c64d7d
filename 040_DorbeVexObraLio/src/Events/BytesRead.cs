namespace DorbeVex.ObraLio.Events
{
    /// <summary>
    /// Payload is a byte count read from a local source file.
    /// </summary>
    public class BytesRead : Client.Library.EventBus.Event<long> {}
}
