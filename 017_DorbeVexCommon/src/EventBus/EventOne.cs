/*
 * Event with no arguments: Subscribe registers an Action, and Raise calls each live Action
 * handler, through context when one is set.
 */
using System;

using DorbeVex.Common.Logging;

namespace DorbeVex.Common.EventBus {
	public abstract class EventOne : Event {
		protected EventOne() {
		}

		public void Subscribe(Action handler) {
			SubscribeImpl(handler);
		}

		public void Raise() {
			lock (candy) {
				foreach (WeakDelegate handler in handlers) {
					// A collected subscriber's Target is null, so that handler is skipped.
					if (handler.Target is Action action) {
						if (context != null) {
							context.Post(e => action(), null);
						}
						else {
							action();
						}
					}
				}
			}
		}
	}
}
