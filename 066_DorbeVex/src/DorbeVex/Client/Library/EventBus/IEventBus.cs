namespace DorbeVex.Client.Library.EventBus
{
    /// <summary>
    /// The new() constraint lets the bus construct an instance of any requested event type itself.
    /// </summary>
    public interface IEventBus
    {
        /// <summary>
        /// Retrieves a given event.
        /// </summary>
        /// <typeparam name="TEventType">A specific type of event such that IEventBus.Event&lt;BackupResponse&gt; retrieves the
        /// BackupResponse event stream.  From a client's perspective an event is just something they can subscribe to, or
        /// raise, as in: bus.Event&lt;DataArrivalEvent&gt;().Subscribe(OnDataArrival).</typeparam>
        /// <returns>An event stream that a client can subscribe to or publish on.</returns>
        TEventType Event<TEventType>() where TEventType : Event, new();
    }
}
