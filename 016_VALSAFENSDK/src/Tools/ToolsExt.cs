/*
 * Provides a helper that reads a weak reference's target and an awaitable auto-reset event. Each
 * Set on the event completes the oldest queued WaitOne task, or stores one pending signal when
 * nobody waits.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace VALSAFEN.SDK.Tools
{
    static class ToolsExt
    {
        /// <summary>
        /// Yields null once the target has been collected, because TryGetTarget leaves the out
        /// value at its default on failure.
        /// </summary>
        public static T GetTargetOrDefault<T>(this WeakReference<T> weakReference) where T : class
        {
            T target;
            weakReference.TryGetTarget(out target);
            return target;
        }
    }

    class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<object>> _waiters =
            new Queue<TaskCompletionSource<object>>();

        private bool _signaled;

        public Task WaitOne()
        {
            lock (_waiters)
            {
                var tcs = new TaskCompletionSource<object>();

                // A stored signal is taken only when the queue is empty, so earlier waiters keep
                // their turn ahead of new callers.
                if ((_waiters.Count > 0) || !_signaled)
                {
                    _waiters.Enqueue(tcs);
                }
                else
                {
                    tcs.SetResult(null);
                    _signaled = false;
                }

                return tcs.Task;
            }
        }

        public void Set()
        {
            TaskCompletionSource<object> toSignal = null;

            lock (_waiters)
            {
                if (_waiters.Count > 0)
                {
                    toSignal = _waiters.Dequeue();
                }
                else
                {
                    // Several Sets with no waiters collapse into one signal, because this is a
                    // flag rather than a count.
                    _signaled = true;
                }
            }

            // Completing the task outside the lock keeps continuations that run inline from
            // executing while the lock is held.
            if (toSignal != null)
            {
                toSignal.SetResult(null);
            }
        }
    }
}
