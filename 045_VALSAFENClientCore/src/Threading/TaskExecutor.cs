/*
 * Limits how many tasks run at once. Each Run overload blocks its caller under the lock while the
 * tracked list already holds maxTasksCount tasks, then starts the work on a scheduler built with
 * the same limit. OnTaskStarted adds the task to the list and attaches a continuation that removes
 * it and wakes waiting callers. WaitAll blocks on a snapshot of the list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.Client.Core.Threading
{
    internal class TaskExecutor
    {
        private readonly int maxTasksCount;
        private readonly TaskScheduler limitedTaskScheduler;
        private readonly List<Task> runningTasks = new List<Task>();
        private static readonly ILog log = LogManager.GetLog<TaskExecutor>();
        /// <summary>
        /// Mirror of runningTasks.Count, updated under the lock whenever the list changes, so
        /// RunningTasksCount can return it without touching the list.
        /// </summary>
        private int runningTasksCount;
        private readonly object locker = new object();

        public TaskExecutor(int maxTasksCount)
        {
            if (maxTasksCount <= 0)
                throw new ArgumentException("maxTasksCount cannot be negative or equal 0");

            this.maxTasksCount = maxTasksCount;
            this.limitedTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(maxTasksCount, false); 
        }

        public int MaxTasksCount
        {
            get { return this.maxTasksCount; }
        }


        public int RunningTasksCount
        {
            get { return this.runningTasksCount; }
        }           


        /// <summary>
        /// For an asynchronous delegate, Unwrap returns a proxy that finishes only when the Task
        /// returned by the delegate finishes, so the slot stays taken for the whole async operation
        /// and not just until the delegate returns.
        /// </summary>
        public Task<TResult> Run<TResult>(Func<Task<TResult>> func, TaskCreationOptions tco = TaskCreationOptions.None)
        {
            lock (locker)
            {
                // wait for vacancies
                while (runningTasks.Count >= maxTasksCount)
                {
                    // Wait releases the lock so a completion continuation can remove its task and
                    // pulse; with maxTasksCount 2 and two tasks running, a third caller sleeps
                    // here until one of them finishes.
                    Monitor.Wait(locker);
                }

                var task = Task.Factory
                    .StartNew(func,
                        CancellationToken.None,
                        tco,
                        limitedTaskScheduler)
                   .Unwrap();

                OnTaskStarted(task);

                return task;
            }
        }

           

        public Task Run(Func<Task> func, TaskCreationOptions tco = TaskCreationOptions.None)
        {
            lock (locker)
            {
                // wait for vacancies
                while (runningTasks.Count >= maxTasksCount)
                {
                    Monitor.Wait(locker);
                }

                var task = Task.Factory
                    .StartNew(func,
                        CancellationToken.None,
                        tco,
                        limitedTaskScheduler)
                   .Unwrap();

                OnTaskStarted(task);

                return task;
            }
        }


        /// <summary>
        /// Without Unwrap, the returned task completes as soon as the action returns.
        /// </summary>
        public Task Run(Action action, TaskCreationOptions tco = TaskCreationOptions.None)
        {
            lock (locker)
            {
                // wait for vacancies
                while (runningTasks.Count >= maxTasksCount)
                {
                   
                    Monitor.Wait(locker);
                }

                var task = Task.Factory
                    .StartNew(action,
                        CancellationToken.None,
                         tco,
                        limitedTaskScheduler);

                OnTaskStarted(task);
           
                return task;
            }
        }


        /// <summary>
        /// Called while Run still holds the lock, so adding the task and updating the count happen
        /// atomically with the capacity check.
        /// </summary>
        private void OnTaskStarted(Task task)
        {
            this.runningTasks.Add(task);
            
            this.runningTasksCount = this.runningTasks.Count;

            // The continuation runs whether the task succeeds, faults or is canceled, so a failing
            // task still frees its slot; it retakes the lock because it can run concurrently with
            // Run and WaitAll.
            task.ContinueWith(t =>
            {
                lock (locker)
                {
                    this.runningTasks.Remove(task);
                    this.runningTasksCount = this.runningTasks.Count;
                    if (log.IsDebugEnabled)
                        log.Debug("Completed. Running tasks=[{0}]", runningTasksCount);

                    // pulse for new vacancy
                    Monitor.PulseAll(locker);
                }
            });

            if (log.IsDebugEnabled)
                log.Debug ("Started new task. Running tasks=[{0}]", this.runningTasksCount);
        }


        /// <summary>
        /// Copies the list under the lock and waits outside it, because holding the lock would stop
        /// continuations from removing tasks. Tasks started after the copy are not waited for, and
        /// Task.WaitAll throws AggregateException if any copied task faulted.
        /// </summary>
        public void WaitAll()
        {
            Task[] runningTasksArray;
            lock (locker)
            {
                runningTasksArray = runningTasks.ToArray();
            }

            if (runningTasksArray.Length > 0)
                Task.WaitAll(runningTasksArray);
        }

    }
}
