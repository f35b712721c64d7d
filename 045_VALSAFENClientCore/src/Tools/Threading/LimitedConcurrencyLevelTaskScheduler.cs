using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.Tools.Threading
{
    /// <summary>
    /// Runs queued tasks on thread-pool threads with at most _maxDegreeOfParallelism threads at
    /// once. Each worker drains the shared queue.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>Whether the current thread is processing work items.</summary> 
        [ThreadStatic] private static bool _currentThreadIsProcessingItems;
        /// <summary>The list of tasks to be executed.</summary> 
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        /// <summary>The maximum concurrency level allowed by this scheduler.</summary> 
        readonly int _maxDegreeOfParallelism;
        /// <summary>
        /// In LIFO mode, tasks are added at the front, so the newest task runs next.
        /// </summary>
        private readonly bool isLIFO;

        private int _delegatesQueuedOrRunning = 0; // protected by lock(_tasks) 
        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism, bool lifo = false)
        {
            if (maxDegreeOfParallelism < 1)
                throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
            isLIFO = lifo;
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                if (isLIFO)
                {
                    _tasks.AddFirst(task);
                }
                else
                {
                    _tasks.AddLast(task);
                }
                
                // Starts a new worker only below the limit; otherwise an existing worker will pick
                // up the task.
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    ++_delegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        private void NotifyThreadPoolOfPendingWork()
        {
            // Unsafe queueing does not capture the execution context; the tasks carry their own.
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                _currentThreadIsProcessingItems = true;
                try
                {
                    // Process all available items in the queue. 
                    while (true)
                    {
                        Task item; 
                        lock (_tasks)
                        {
                            // When there are no more items to be processed, 
                            // note that we're done processing, and get out. 
                            if (_tasks.Count == 0)
                            {
                                // The count is decremented under the same lock that sees the empty
                                // queue, so QueueTask can never see a stale count and skip
                                // starting a worker.
                                --_delegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue 
                            item = _tasks.First.Value;
                            _tasks.RemoveFirst();
                        }
                        TryExecuteTask(item);
                    }
                }
                finally { _currentThreadIsProcessingItems = false; }
            }, null);
        }

        /// <summary>Attempts to execute the specified task on the current thread.</summary> 
        protected sealed override Boolean TryExecuteTaskInline(Task task, Boolean taskWasPreviouslyQueued)
        {
            // If this thread isn't already processing a task, we don't support inlining 
            if (!_currentThreadIsProcessingItems) return false;

            // If the task was previously queued, remove it from the queue 
            if (taskWasPreviouslyQueued)
                // Try to run the task. 
                if (TryDequeue(task))
                    return TryExecuteTask(task);
                else
                    return false;
            else
                return TryExecuteTask(task);
        }

        /// <summary>Attempts to remove a previously scheduled task from the scheduler.</summary> 
        protected sealed override Boolean TryDequeue(Task task)
        {
            lock (_tasks) return _tasks.Remove(task);
        }

        /// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary> 
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            var lockTaken = false;
            try
            {
                // GetScheduledTasks is for debuggers. If the lock is busy, NotSupportedException
                // tells the debugger the list is unavailable.
                Monitor.TryEnter(_tasks, ref lockTaken);
                // Returns the live list. The lock is released when the method returns, so
                // enumeration is not protected.
                if (lockTaken) return _tasks;
                else throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }

        /// <summary>Gets the maximum concurrency level supported by this scheduler.</summary> 
        public sealed override Int32 MaximumConcurrencyLevel { get { return _maxDegreeOfParallelism; } }
    }
}
