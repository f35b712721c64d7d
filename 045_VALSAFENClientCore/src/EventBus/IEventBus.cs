using System;

namespace VALSAFEN.Client.Core.EventBus
{
    /// <summary>
    /// Events are looked up by type. Unsubscribe removes every handler that target registered.
    /// </summary>
    public interface IEventBus
    {
        TEventType Event<TEventType>() where TEventType : Event, new();
        Event Event(Type eventType);
        void Unsubscribe(object target);
    }
}
