using System;
using System.Threading;

namespace DorbeVex.Common.EventBus
{
    /// <summary>
    /// Type constrained event. Should contain only primitive types or be serializable (serializable class
    /// must have a parameterless constructor.
    /// </summary>
    /// <typeparam name="T1">Type of event data. This class does not check type at runtime so implicit conversions will be made to cast up and down the tree.</typeparam>
    /// <typeparam name="T2">Type of event data. This class does not check type at runtime so implicit conversions will be made to cast up and down the tree.</typeparam>
    public abstract class Event<T1, T2> : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Event&lt;T1,T2&gt;"/> class.
        /// </summary>
        protected Event() { }

        /// <summary>
        /// Subscribes the specified handler to be executed when the event is raised.
        /// </summary>
        /// <param name="handler">The handler/delegate to be added.</param>
        /// <exception cref="ArgumentNullException">is thrown when the delegate parameter is null.</exception>
        public void Subscribe(Action<T1, T2> handler)
        {
            SubscribeImpl(handler);
        }

        /// <summary>
        /// Executes all handlers which have subscribed to this event.
        /// </summary>
        public void Raise(T1 arg1, T2 arg2)
        {
            // Without a context, handlers run inside the lock. A handler must not subscribe to
            // this event while it runs, and other threads' subscribes wait.
            lock (candy)
            {
                foreach (WeakDelegate handler in handlers)
                {
                    SendOrPostCallback cb = null;
                    Action<T1, T2> action = handler.Target as Action<T1, T2>;
                    if (action == null) continue;

                    if (context != null)
                    {
                        // Each posted callback captures this iteration's action and both
                        // arguments, so the post state is null.
                        context.Post(cb ?? (cb = delegate { action(arg1, arg2); }), null);
                    }
                    else
                    {
                        // An exception from a handler leaves Raise, and the remaining handlers are
                        // not called.
                        action(arg1, arg2);
                    }
                }
            }
        }
    }
}
