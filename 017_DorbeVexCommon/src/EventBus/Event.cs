using System;
using System.Collections.Generic;
using System.Threading;

namespace DorbeVex.Common.EventBus
{
    /// <summary>
    /// This is the base class for an event.  It holds a collection of handlers and handles the unsubscribing of these handlers when garbage collector reclaims their memory (hence the use of WeakDelegate).
    /// 
    /// The base class also holds information on whether the delegate should be executed synchronously or asynchronously.
    /// This can be changed at runtime to change how the delegate is executed.
    /// </summary>
    public abstract class Event
    {
        /// <summary>
        /// Synchronisation context used to invoke the handler
        /// </summary>
        protected SynchronizationContext context;

        /// <summary>
        /// Stores all the handlers that link to this event.
        /// When each element is added the weak deletegate is checked.  If the target is null then that handler had been garbage collected and can be removed from the collection.
        /// </summary>
        protected readonly List<WeakDelegate> handlers = new List<WeakDelegate>();

        /// <summary>
        /// Lock for the handlers collection (when adding, removing or enumerating) to ensure thread-safety.
        /// </summary>
        protected readonly object candy = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Event"/> class.
        /// </summary>
        protected Event()
        {
        }

        /// <summary>
        /// Gets or sets the context where events are executed.
        /// </summary>
        /// <value>
        /// 	<c>The synchronisation context.</c>
        /// </value>
        public SynchronizationContext Context
        {
          get { return context; }
          // Affects only later raises. Callbacks already posted still run on the old context.
          set { context = value; }
        }

        /// <summary>
        /// Subscribes the specified handler to be executed when the event is raised.
        /// </summary>
        /// <param name="handler">The delegate to be added.</param>
        protected void SubscribeImpl(Delegate handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Collected handlers are pruned only here, on subscribe, so the list can hold dead
            // entries until then.
            lock (candy)
            {
                //step through WeakDelegate and remove any handler which has been garbage collected.
                handlers.RemoveAll(e=>e.Target == null);
                // Subscribing the same delegate twice adds two entries, so it runs twice per
                // raise.
                handlers.Add(new WeakDelegate(handler));
            }
        }

        /// <summary>
        /// Gets the number of event subscribers.
        /// </summary>
        /// <value>Subscribers count</value>
        public int SubscribersCount
        {
            get 
            { 
                // Includes entries whose target was collected but not yet pruned.
                lock (candy)
                {
                    return handlers.Count;
                }
            }
        }
    }
}
