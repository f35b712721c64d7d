/*
 * Hands out one cached instance per event type, creating it on first request and giving it the
 * bus's context.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DorbeVex.Client.Library.EventBus
{
	/// <summary> Incapsulates messaging of multiple types using one bus </summary>
	public class EventBus : IEventBus
	{
		private readonly SynchronizationContext context;
		private readonly Dictionary<Type, Event> events = new Dictionary<Type, Event>();
		private readonly object candy = new object();

		public EventBus(
			SynchronizationContext context = null)
		{
			this.context = context;
		}

		public TEventType Event<TEventType>()
			where TEventType : Event, new()
		{
			Event evt;

			lock (candy)
			{
				// Lookup and creation share the lock, so concurrent first calls for a type still
				// yield a single instance.
				if (!events.TryGetValue(typeof(TEventType), out evt))
				{
					var e = new TEventType();
					e.Context = context;

					evt = e;
					events.Add(typeof(TEventType), evt);
				}

				return (TEventType)evt;
			}
		}
	}
}
