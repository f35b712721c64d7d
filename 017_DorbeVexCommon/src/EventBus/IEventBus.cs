namespace DorbeVex.Common.EventBus
{
    /// <summary>
    ///   Hands out the one shared instance of each event type, to subscribe to or publish on.
    /// </summary>
    public interface IEventBus
    {
        TEventType Event<TEventType>() where TEventType : Event, new();
    }
}
