using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;

namespace VALSAFEN.Client.Core.Threading
{
    /// <summary> Allow to create executors which are limiting task count </summary>
    public static class TaskExecutorFactory
    {
        /// <summary> Create executor </summary>
        /// <param name="maxTaskCount">Max task bcount which could be run simultaneously</param>
        public static ITaskExecutor Create(int maxTaskCount)
        {
            return new TaskExecutor(maxTaskCount);
        }

        /// <summary> Default TaskExecutor impl which allow to wait when tasks finished </summary>
        internal class TaskExecutor:ITaskExecutor
        {
            private readonly TaskScheduler limitedTaskScheduler;
            private readonly int maxTasksCount;
            //Thread-safe collection stores link to target tasks and remove them from progress 
            private readonly ConcurrentDictionary<long,Task> runningTasks = new ConcurrentDictionary<long, Task>();
            private readonly AutoResetEvent are = new AutoResetEvent(false);
            private long runCount = 0;

            /// <summary>
            /// Zero or a negative cap throws; the scheduler built below has the same lower bound of
            /// 1.
            /// </summary>
            public TaskExecutor(int maxTasksCount)
            {
                if (maxTasksCount <= 0)
                {
                    throw new ArgumentException("maxTasksCount cannot be negative or equal 0");
                }

                this.maxTasksCount = maxTasksCount;
                // Every task started through this executor runs on this scheduler, so no more than
                // maxTasksCount delegates execute at once.
                limitedTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(maxTasksCount);
            }

            public int MaxTasksCount
            {
                get { return maxTasksCount; }
            }

            /// <summary>
            /// Unwrap makes the returned task finish when the inner task from func finishes, not
            /// when func merely returns it. runningTasks therefore holds a slot for the whole async
            /// operation.
            /// </summary>
            public Task<TResult> Run<TResult>(Func<Task<TResult>> func, System.Threading.Tasks.TaskCreationOptions tco = System.Threading.Tasks.TaskCreationOptions.None)
            {
                //check space for new task
                WaitForRunNew();
                var task = Task.Factory.StartNew(function:func, cancellationToken:CancellationToken.None,creationOptions:tco, scheduler:limitedTaskScheduler).Unwrap();
                OnTaskStarted(task);
                return task;
            }

            /// <summary>
            /// Unwrap makes the tracked task finish when the Task returned by func finishes, so
            /// the slot is held for the whole async operation.
            /// </summary>
            public Task Run(Func<Task> func, System.Threading.Tasks.TaskCreationOptions tco = System.Threading.Tasks.TaskCreationOptions.None)
            {
                //check space for new task
                WaitForRunNew();
                var task = Task.Factory.StartNew(function: func, cancellationToken: CancellationToken.None, creationOptions:tco, scheduler: limitedTaskScheduler).Unwrap();
                OnTaskStarted(task);
                return task;
            }

            public Task Run(Action action, System.Threading.Tasks.TaskCreationOptions tco = System.Threading.Tasks.TaskCreationOptions.None)
            {
                //check space for new task
                WaitForRunNew();
                var task = Task.Factory.StartNew(action, CancellationToken.None, tco, scheduler: limitedTaskScheduler);
                OnTaskStarted(task);
                return task;
            }

            /// <summary>
            /// Loops until nothing is tracked and runCount is back at zero, so Run calls that are
            /// still waiting for a slot are also waited for. Sleeping 100 ms between rounds gives
            /// queued tasks time to register in runningTasks.
            /// </summary>
            public void WaitAll()
            {
                using (this.Operation("TaskExecutor.WaitAll"))
                {
                    //We could have situation when all running tasks finished but we have some added tasks which are ready to start
                    while (runningTasks.Any() || runCount > 0)
                    {
                        // Takes a snapshot of the values, so tasks added during the wait are
                        // caught on the next loop round.
                        Task.WaitAll(runningTasks.Values.ToArray());
                        //After all tasks done we need to wait to guarantee that tasks left queue for running
                        Thread.Sleep(100);
                    }
                }
            }

            public int CurrentlyRunningTaskCount { get { return runningTasks.Count; } }

            /// <summary>
            /// Must be called after WaitForRunNew. runCount was raised there and is lowered by the
            /// continuation, so each Run adds one and removes one.
            /// </summary>
            private void OnTaskStarted(Task task)
            {
                runningTasks.TryAdd(task.Id,task);
                //if we exceed max task running count then block thread
                if (runningTasks.Count >= maxTasksCount)
                {
                    are.Reset();
                }

                // Runs on the default scheduler, not the limited one, so freeing a slot never has
                // to wait for a free slot.
                task.ContinueWith(t =>
                {
                    Interlocked.Decrement(ref runCount);
                    Task x;
                    runningTasks.TryRemove(task.Id, out x);
                    are.Set();
                }, TaskScheduler.Default);
            }

            /// <summary>
            /// Blocks the calling thread while the cap is reached. The 100 ms timeout rechecks the
            /// count even if a Set is missed between Reset and WaitOne.
            /// </summary>
            private void Wait()
            {
                while (runningTasks.Count >= maxTasksCount)
                {
                    are.WaitOne(100);
                }
            }

            /// <summary>
            /// The increment comes before waiting so that WaitAll also counts callers that are
            /// still blocked here.
            /// </summary>
            private void WaitForRunNew()
            {
               Interlocked.Increment(ref runCount);
               Wait();
            }
        }
    }

    /// <summary>
    ///  http://msdn.microsoft.com/en-us/library/gg712956.aspx
    ///  Provides a task scheduler that ensures a maximum concurrency level while 
    ///  running on top of the ThreadPool.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        // Indicates whether the current thread is processing work items.
        [ThreadStatic]
        private static bool _currentThreadIsProcessingItems;

        /// <summary>Gets the maximum concurrency level supported by this scheduler.</summary>
        private readonly int _maxDegreeOfParallelism;

        /// <summary>The list of tasks to be executed.</summary>
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>(); // protected by lock(_tasks)

        /// <summary>The LIFO flag.</summary>
        private readonly bool isLIFO;

        /// <summary>Whether the scheduler is currently processing work items.</summary>
        private int _delegatesQueuedOrRunning = 0;
        /// <summary>Initializes an instance of the LimitedConcurrencyLevelTaskScheduler class.</summary>
        /// <param name="maxDegreeOfParallelism">The maximum degree of parallelism provided by this scheduler.</param>
        /// <param name="lifo"></param>
        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism, bool lifo = false)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
            this.isLIFO = lifo;
        }

        /// <summary>Queues a task to the scheduler.</summary>
        /// <param name="task">The task to be queued.</param>
        protected sealed override void QueueTask(Task task)
        {
            // Add the task to the list of tasks to be processed.  If there aren't enough
            // delegates currently queued or running to process tasks, schedule another.
            lock (_tasks)
            {
                if (this.isLIFO)
                {
                    _tasks.AddFirst(task);
                }
                else
                {
                    _tasks.AddLast(task);
                }

                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    ++_delegatesQueuedOrRunning;
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        /// <summary>
        /// Informs the ThreadPool that there&#39;s work to be executed for this scheduler.
        /// </summary>
        private void NotifyThreadPoolOfPendingWork()
        {
            // Each work item drains the shared list until it is empty and then lowers the counter
            // under the same lock. A task queued meanwhile either finds a draining worker or
            // starts a new one.
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                // Note that the current thread is now processing work items.
                // This is necessary to enable inlining of tasks into this thread.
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
                            // note that we&#39;re done processing, and get out.
                            if (_tasks.Count == 0)
                            {
                                --_delegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue
                            item = _tasks.First.Value;
                            _tasks.RemoveFirst();
                        }

                        // Execute the task we pulled out of the queue
                        TryExecuteTask(item);
                    }
                }
                // We're done processing items on the current thread
                finally { _currentThreadIsProcessingItems = false; }
            }, null);
        }

        /// <summary>Attempts to execute the specified task on the current thread.</summary>
        /// <param name="task">The task to be executed.</param>
        /// <param name="taskWasPreviouslyQueued"></param>
        /// <returns></returns>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn&#39;t already processing a task, we don&#39;t support inlining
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
        /// <param name="task">The task to be removed.</param>
        /// <returns></returns>
        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tasks) return _tasks.Remove(task);
        }

        /// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            // Used by debuggers. When the lock is busy it throws NotSupportedException instead of
            // blocking; the list is returned by reference, not copied.
            var lockTaken = false;
            try
            {
                Monitor.TryEnter(_tasks, ref lockTaken);
                if (lockTaken) return _tasks;
                else
                    throw new NotSupportedException();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }

        /// <summary>Gets the maximum concurrency level supported by this scheduler.</summary>
        public sealed override int MaximumConcurrencyLevel
        {
            get { return _maxDegreeOfParallelism; }
        }
    }
}
