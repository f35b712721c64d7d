/*
 * Base and generic event types for an in-process publish/subscribe bus. Each event keeps its
 * subscribers as WeakDelegate entries in one list guarded by the candy lock; Raise copies that
 * list, then invokes each entry whose Target still yields a delegate of the matching Action type.
 * When Context is set, each call is posted to that SynchronizationContext instead of running
 * inline; the one- to four-argument variants repeat this pattern and share the base list, lock and
 * subscribe logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Operations.Logger;
using DorbeVex.Common.EventBus;

namespace VALSAFEN.Client.Core.Events.EventBus
{
    public abstract class Event
    {
        /// <summary>
        /// Null means handlers run inline on the thread that calls Raise; otherwise each call is
        /// queued with Post.
        /// </summary>
        protected SynchronizationContext context;

        public SynchronizationContext Context
        {
            get { return context; }
            set { context = value; }
        }

        /// <summary>
        /// Shared by every Subscribe overload: rejects null, prunes entries whose Target is null,
        /// then appends. Nothing checks for duplicates, so a handler subscribed twice runs twice
        /// per Raise.
        /// </summary>
        protected void SubscribeImpl(Delegate handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            lock (candy)
            {
                handlers.RemoveAll(del => del.Target == null);
                handlers.Add(new WeakDelegate(handler));
            }
        }

        public int SubscribersCount
        {
            get
            {
                lock (candy)
                {
                    return handlers.Count;
                }
            }
        }

        /// <summary>
        /// Stores a plain Action; the typed Raise overloads skip it because their as-cast yields
        /// null, so only Raise() calls it.
        /// </summary>
        public void Subscribe(Action handler)
        {
            SubscribeImpl(handler);
        }

        /// <summary>
        /// Copies the list under the lock and invokes outside it, so a handler can subscribe or
        /// unsubscribe without deadlock or a collection-modified error; such changes apply from the
        /// next Raise.
        /// </summary>
        public virtual void Raise()
        {
            WeakDelegate[] temporaryHandlers;
            lock (candy)
            {
                temporaryHandlers = handlers.ToArray();
            }
            foreach (var handler in temporaryHandlers)
            {
                var action = handler.Target as Action;
                if (action != null)
                {
                    if (context != null)
                    {
                        context.Post(state => action(), null);
                    }
                    else
                    {
                        // An exception from an inline handler leaves Raise, and the remaining
                        // handlers in the snapshot are not called.
                        action();
                    }
                }
            }
        }

        /// <summary>
        /// Removes every entry whose delegate Target is the given object, dropping all of that
        /// instance's handlers at once; static-method delegates have a null Target and match only a
        /// null argument.
        /// </summary>
        public void Unsubscribe(object target)
        {
            lock (candy)
            {
                // ToArray collects the matches first, because removing from handlers while Where
                // still enumerates it would throw.
                foreach (var item in handlers.Where(item => item.Target != null && item.Target.Target == target).ToArray())
                {
                    handlers.Remove(item);
                }
            }
        }

        /// <summary>
        /// Read and written only inside lock (candy) blocks.
        /// </summary>
        protected readonly List<WeakDelegate> handlers = new List<WeakDelegate>();
        protected readonly object candy = new object();
    }

    public abstract class Event<T> : Event
    {
        public void Subscribe(Action<T> handler)
        {
            SubscribeImpl(handler);
        }

        /// <summary>
        /// Passes arg as the Post state and casts it back, so the posted lambda captures only the
        /// handler; e.g. Raise(7) posts state 7 and the handler receives (T)7.
        /// </summary>
        public virtual void Raise(T arg)
        {
            WeakDelegate[] temporaryHandlers;

            lock (candy)
            {
                temporaryHandlers = handlers.ToArray();
            }
            foreach (var handler in temporaryHandlers)
            {
                var action = handler.Target as Action<T>;

                if (action != null)
                {
                    if (context != null)
                    {
                        context.Post(state => action((T)state), arg);
                    }
                    else
                    {
                        action(arg);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike Event&lt;T&gt;, this Raise is not virtual and its posted lambda captures the
    /// arguments with a null state; the three- and four-argument types repeat this.
    /// </summary>
    public abstract class Event<T1, T2> : Event
    {
        public void Subscribe(Action<T1, T2> handler)
        {
            SubscribeImpl(handler);
        }

        public void Raise(T1 arg1, T2 arg2)
        {
            WeakDelegate[] temporaryHandlers;

            lock (candy)
            {
                temporaryHandlers = handlers.ToArray();
            }
            foreach (var handler in temporaryHandlers)
            {
                var action = handler.Target as Action<T1, T2>;

                if (action != null)
                {
                    if (context != null)
                    {
                        context.Post(state => action(arg1, arg2), null);
                    }
                    else
                    {
                        action(arg1, arg2);
                    }
                }
            }
        }
    }

    public abstract class Event<T1, T2, T3> : Event
    {
        public void Subscribe(Action<T1, T2, T3> handler)
        {
            SubscribeImpl(handler);
        }

        public void Raise(T1 arg1, T2 arg2, T3 arg3)
        {
            WeakDelegate[] temporaryHandlers;

            lock (candy)
            {
                temporaryHandlers = handlers.ToArray();
            }
            foreach (var handler in temporaryHandlers)
            {
                var action = handler.Target as Action<T1, T2, T3>;

                if (action != null)
                {
                    if (context != null)
                    {
                        context.Post(state => action(arg1, arg2, arg3), null);
                    }
                    else
                    {
                        action(arg1, arg2, arg3);
                    }
                }
            }
        }
    }

    public abstract class Event<T1, T2, T3, T4> : Event
    {
        public void Subscribe(Action<T1, T2, T3, T4> handler)
        {
            SubscribeImpl(handler);
        }

        public void Raise(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            WeakDelegate[] temporaryHandlers;

            lock (candy)
            {
                temporaryHandlers = handlers.ToArray();
            }
            foreach (var handler in temporaryHandlers)
            {
                var action = handler.Target as Action<T1, T2, T3, T4>;

                if (action != null)
                {
                    if (context != null)
                    {
                        context.Post(state => action(arg1, arg2, arg3, arg4), null);
                    }
                    else
                    {
                        action(arg1, arg2, arg3, arg4);
                    }
                }
            }
        }
    }
}
