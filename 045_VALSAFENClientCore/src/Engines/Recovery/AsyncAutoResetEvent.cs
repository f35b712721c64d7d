using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Waits for single awaiter to obtain a signal.
    /// When signaled, awaiter continues and event is reset.
    /// </summary>
    /// <remarks>
    /// Many tasks can set event. Single (and only one) one should wait on event.
    /// </remarks>
    public class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<object>> _waiters = new Queue<TaskCompletionSource<object>>();
        private bool _signaled;

        /// <summary>
        /// A signal set while nobody waits lets exactly one later WaitOne finish at once; further
        /// sets before that are merged into it.
        /// </summary>
        public Task WaitOne()
        {
            lock (_waiters)
            {
                var task = new TaskCompletionSource<object>();
                // When waiters are already queued, a new waiter goes behind them even if a signal
                // is pending.
                if (_waiters.Count > 0 || !_signaled)
                {
                    _waiters.Enqueue(task);
                }
                else
                {
                    task.SetResult(null);
                    _signaled = false;
                }
                return task.Task;
            }
        }

        public void Set()
        {
            TaskCompletionSource<object> toRelease = null;
            lock (_waiters)
            {
                if (_waiters.Count > 0)
                {
                    toRelease = _waiters.Dequeue();
                }
                else
                {
                    _signaled = true;
                }
            }
            // Completed outside the lock so continuations of the released waiter never run while
            // holding it.
            toRelease?.SetResult(null);
        }
    }
}
