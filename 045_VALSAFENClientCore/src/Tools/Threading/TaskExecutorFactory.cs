/*
 * Runs delegates with at most maxTaskCount in flight and lets callers wait for all of them. Each
 * Run call first counts itself in runCount and blocks until fewer than the limit are tracked. It
 * then starts the work on a LimitedConcurrencyLevelTaskScheduler with the same limit and records
 * the task in runningTasks. A continuation on each task removes it, decrements runCount and
 * signals the AutoResetEvent so that a blocked Run can retry.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Operations;

namespace VALSAFEN.Client.Core.Tools.Threading
{
    public static class TaskExecutorFactory
    {
        public static ITaskExecutor Create(int maxTaskCount)
        {
            return new TaskExecutor(maxTaskCount);
        }

        internal class TaskExecutor : ITaskExecutor
        {
            private readonly ConcurrentDictionary<long, Task> runningTasks = new ConcurrentDictionary<long, Task>();

            private readonly TaskScheduler limitedTaskScheduler;

            private readonly int maxTasksCount;

            private readonly AutoResetEvent are = new AutoResetEvent(false);
            /// <summary>
            /// Counts Run calls that have begun but whose task has not finished, including callers
            /// still blocked in Wait. WaitAll uses it so that it does not return while a Run is
            /// about to add a task.
            /// </summary>
            private long runCount;

            public TaskExecutor(int maxTasksCount)
            {
                if (maxTasksCount <= 0)
                {
                    throw new ArgumentException("maxTasksCount cannot be negative or equal 0");
                }
                this.maxTasksCount = maxTasksCount;
                limitedTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(maxTasksCount);
            }

            public int MaxTasksCount
            {
                get
                {
                    return maxTasksCount;
                }
            }

            public Task<TResult> Run<TResult>(Func<Task<TResult>> func, TaskCreationOptions tco = TaskCreationOptions.None)
            {
                WaitForRunNew();

                var task = Task.Factory.StartNew(func, CancellationToken.None, tco, limitedTaskScheduler).Unwrap();
                OnTaskStarted(task);
                return task;
            }

            public Task Run(Func<Task> func, TaskCreationOptions tco = TaskCreationOptions.None)
            {
                WaitForRunNew();

                // Unwrapped: the returned task completes when the task returned by func finishes,
                // so the slot is held until the async work ends.
                var task = Task.Factory.StartNew(func, CancellationToken.None, tco, limitedTaskScheduler).Unwrap();
                OnTaskStarted(task);
                return task;
            }

            public Task Run(Action action, TaskCreationOptions tco = TaskCreationOptions.None)
            {
                WaitForRunNew();

                var task = Task.Factory.StartNew(action, CancellationToken.None, tco, limitedTaskScheduler);
                OnTaskStarted(task);
                return task;
            }

            public void WaitAll()
            {
                using (this.Operation("TaskExecutor.WaitAll"))
                {
                    // Loops because tasks can be added after the snapshot passed to Task.WaitAll
                    // is taken. It exits only when no task is tracked and no Run is pending.
                    while (runningTasks.Any() || runCount > 0)
                    {
                        Task.WaitAll(runningTasks.Values.ToArray());
                        Thread.Sleep(100);
                    }
                }
            }

            public int CurrentlyRunningTaskCount => runningTasks.Count;

            private void OnTaskStarted(Task task)
            {
                runningTasks.TryAdd(task.Id, task); // all three values are atomic
                // Example with a limit of 2: the event is reset when the second task is added, so
                // a third caller waits until a continuation removes a task and sets the event.
                if (runningTasks.Count >= maxTasksCount)
                {
                    are.Reset();
                }

                task.ContinueWith(t =>
                {
                    Interlocked.Decrement(ref runCount);
                    Task deletedTask;
                    runningTasks.TryRemove(task.Id, out deletedTask);
                    are.Set();
                });
            }

            private void Wait()
            {
                while (runningTasks.Count >= maxTasksCount) // all three values are atomic
                {
                    // The 100 ms timeout makes this a polling loop, so a missed Set only delays
                    // the caller and does not block it forever.
                    are.WaitOne(100);
                }
            }

            private void WaitForRunNew()
            {
                Interlocked.Increment(ref runCount);
                Wait();
            }
        }
    }
}
