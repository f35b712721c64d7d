/*
 * Keeps one event object per event type, created on first lookup and returned again on later ones,
 * with all access under one lock. Each created event receives the bus's SynchronizationContext, so
 * with a non-null context every event posts its handlers there. Unsubscribe walks every registered
 * event to drop one target's handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace VALSAFEN.Client.Core.Events.EventBus
{
    public class EventBus : IEventBus
    {
        private readonly SynchronizationContext _context;
        private readonly Dictionary<Type, Event> _events = new Dictionary<Type, Event>();
        private readonly object _candy = new object();

        public EventBus(SynchronizationContext context = null)
        {
            _context = context;
        }

        public TEventType Event<TEventType>() where TEventType : Event, new()
        {
            return (TEventType)GetOrCreate(typeof(TEventType), () => new TEventType());
        }

        public Event Event(Type eventType)
        {
            // Activator throws when eventType has no public parameterless constructor, and the
            // cast throws when it is not an Event.
            return GetOrCreate(eventType, () => (Event)Activator.CreateInstance(eventType));
        }

        private Event GetOrCreate(Type eventType, Func<Event> factory)
        {
            lock (_candy)
            {
                Event @event;
                if (!_events.TryGetValue(eventType, out @event))
                {
                    @event = factory();
                    @event.Context = _context;
                    _events.Add(eventType, @event);
                }
                return @event;
            }
        }

        public void Unsubscribe(object target)
        {
            lock (_candy)
            {
                foreach (var @event in _events.Values)
                {
                    @event.Unsubscribe(target);
                }
            }
        }
    }
}
