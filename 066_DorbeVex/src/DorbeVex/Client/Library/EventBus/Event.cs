/*
 * Base for event types that keeps its subscribers as weak delegates in one list guarded by a lock,
 * drops collected ones on each subscribe, and carries a SynchronizationContext that the bus
 * assigns.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DorbeVex.Client.Library.EventBus
{
	/// <summary> Base class for event types </summary>
	public abstract class Event
	{
		protected SynchronizationContext context;
		protected readonly List<WeakDelegate> handlers = new List<WeakDelegate>();
		protected readonly object candy = new object();

		protected Event() { }

		public SynchronizationContext Context
		{
			get { return context; }
			set { context = value; }
		}

		protected void SubscribeImpl(Delegate handler)
		{
			if (handler == null)
				throw new ArgumentNullException("handler");

			lock (candy)
			{
				// Remove dead handlers
				handlers.RemoveAll(b => b.Target == null);
			
				handlers.Add(new WeakDelegate(handler));
			}
		}

		/// <summary> Gets current event subscribers count </summary>
		public int SubscribersCount
		{
			get 
			{
				int count;

				// The count can include handlers whose targets have died since the last subscribe,
				// since pruning happens only there.
				lock (candy)
					count = handlers.Count;
				
				return count; 
			}
		}
	}
}
