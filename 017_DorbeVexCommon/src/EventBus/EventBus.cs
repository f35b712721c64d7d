using System;
using System.Collections.Generic;
using System.Threading;

namespace DorbeVex.Common.EventBus
{
    /// <summary>
    ///   The default implementation of an IEventBus.
    /// 
    ///   A list of Events is created. Events are class derived from the base Event class and are of the type
    ///   Event&lt;T, T2, ...&gt; where T and T2 are the Event signature. Events can be of any the supported signatures.
    /// </summary>
    public class EventBus : IEventBus
    {
        /// <summary>
        /// One event instance per event type for the life of the bus. Every caller asking for that
        /// type shares it.
        /// </summary>
        private readonly Dictionary<Type, Event> m_Dictionary = new Dictionary<Type, Event>();
        private readonly object m_EventDictionaryLock = new object();

        /// <summary>
        /// The context used to invoke the event handler whenever events are executed through this bus.
        /// </summary>
        private readonly SynchronizationContext m_Context;

        /// <summary>
        /// A null context makes events created by this bus call handlers synchronously on the
        /// raising thread.
        /// </summary>
        public EventBus(SynchronizationContext context = null)
        {
            m_Context = context;
        }

        /// <summary>
        /// Gets an event from the bus.   If the event requested does not exist the event is instantiated.
        /// 
        /// <seealso cref="DorbeVex.Common.EventBus.IEventBus.Event{TEventType}">IEventBus.Event&lt;TEventType&gt;()</seealso>
        /// </summary>
        /// <typeparam name="TEventType">
        /// A class derived from the base Event class able of the type.
        /// </typeparam>
        /// <returns>
        /// The class of the event. Required to subscribe and raise events.
        /// </returns>
        public TEventType Event<TEventType>() where TEventType : Event, new() //ensure event has parameterless constructor
        {
            lock (m_EventDictionaryLock)
            {
                Event e;
                if (!m_Dictionary.TryGetValue(typeof(TEventType), out e))
                {
                    // The bus context is copied only when the event is first created. A later
                    // change to the instance's Context applies to everyone using it.
                    var evt = new TEventType{Context = m_Context};
                    e = evt;
                    m_Dictionary.Add(typeof (TEventType), e);
                }
                // The cast always holds because each entry is stored under its own type.
                return (TEventType)e;
            }
        }
    }
}
