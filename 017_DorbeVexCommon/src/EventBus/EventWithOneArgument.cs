using System;
using System.Diagnostics.CodeAnalysis;

namespace DorbeVex.Common.EventBus
{
    /// <summary>
    /// Type constrained event. Should contain only primitive types or be serializable (serializable class
    /// must have a parameterless constructor.
    /// </summary>
    /// <typeparam name="T">Type of event data. This class does not check type at runtime so implicit conversions will be made to cast up and down the tree.</typeparam>
    public abstract class Event<T> : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Event&lt;T&gt;"/> class.
        /// </summary>
        protected Event() { }

        /// <summary>
        /// Subscribes the specified handler to be executed when the event is raised.
        /// </summary>
        /// <param name="handler">The handler/delegate to be added.</param>
        /// <exception cref="ArgumentNullException">is thrown when the delegate parameter is null.</exception>
        public void Subscribe(Action<T> handler)
        {
            SubscribeImpl(handler);
        }

        /// <summary>
        /// Executes all handlers which have subscribed to this event.
        /// </summary>
        public void Raise(T arg)
        {
            // Without a context, handlers run inside the lock. A handler must not subscribe to
            // this event while it runs, and subscribers on other threads wait until every handler
            // returns.
            lock (candy)
            {
                foreach (WeakDelegate handler in handlers)
                {
                    var action = handler.Target as Action<T>;

                    if (action == null) continue;

                    if (context != null)
                    {
                        // The argument travels as the post state and is cast back. The handler
                        // runs on the context, possibly after Raise has returned.
                        context.Post(e=>action((T)e), arg);
                    }
                    else
                    {
                        // An exception from a handler leaves Raise, and the remaining handlers are
                        // not called.
                        action(arg);
                    }
                }
            }
        }
    }
}
