/*
 * Looks up events by generic or runtime type, and removes all subscriptions held by a target
 * object.
 */
namespace VALSAFEN.Client.Core.Events.EventBus
{
    public interface IEventBus
    {
        TEventType Event<TEventType>() where TEventType : Event, new();
        Event Event (System.Type eventType);
        void Unsubscribe(object target);
    }
}
