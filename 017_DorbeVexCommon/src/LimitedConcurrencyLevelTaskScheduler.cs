using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeVex.Common {
	/// <summary>
	/// Runs queued tasks on thread-pool threads, never more at once than the given limit.
	/// </summary>
	public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler {

		/// <summary>
		/// Thread-static so only threads currently draining this scheduler's queue allow inlining.
		/// </summary>
		[ThreadStatic]
		private static bool _currentThreadIsProcessingItems;
		
		private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
		private readonly int _maxDegreeOfParallelism;
		/// <summary>
		/// Counts pool work items queued or running; it must never exceed _maxDegreeOfParallelism.
		/// </summary>
		private int _delegatesQueuedOrRunning;

		/// <summary>Initializes an instance of the LimitedConcurrencyLevelTaskScheduler class with the specified degree of parallelism.</summary>
		/// <param name="maxDegreeOfParallelism">The maximum degree of parallelism provided by this scheduler.</param>
		public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism) {
			if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
			_maxDegreeOfParallelism = maxDegreeOfParallelism;
		}

		/// <summary>Queues a task to the scheduler.</summary>
		/// <param name="task">The task to be queued.</param>
		protected sealed override void QueueTask(Task task) {
			// Add the task to the list of tasks to be processed.  If there aren't enough
			// delegates currently queued or running to process tasks, schedule another.
			lock (_tasks) {
				_tasks.AddLast(task);
				// When the limit is reached the task just waits in the list; a running worker will
				// pick it up.
				if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism) {
					++_delegatesQueuedOrRunning;
					NotifyThreadPoolOfPendingWork();
				}
			}
		}

		/// <summary>
		/// Informs the ThreadPool that there's work to be executed for this scheduler.
		/// </summary>
		private void NotifyThreadPoolOfPendingWork() {
			// Each work item drains the shared list until it is empty, so one item may run many
			// tasks.
			ThreadPool.UnsafeQueueUserWorkItem(_ => {
				// Note that the current thread is now processing work items.
				// This is necessary to enable inlining of tasks into this thread.
				_currentThreadIsProcessingItems = true;
				try {
					// Process all available items in the queue.
					while (true) {
						Task item;
						lock (_tasks) {
							// When there are no more items to be processed,
							// note that we're done processing, and get out.
							if (_tasks.Count == 0) {
								// Decrement under the same lock as the empty check, so QueueTask
								// cannot add a task that nobody will run.
								--_delegatesQueuedOrRunning;
								break;
							}

							// Get the next item from the queue
							item = _tasks.First.Value;
							// Tasks run in first-in, first-out order.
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
		/// <returns>Whether the task could be executed on the current thread.</returns>
		protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) {
			// If this thread isn't already processing a task, we don't support inlining
			if (!_currentThreadIsProcessingItems)
				return false;

			// If the task was previously queued, remove it from the queue
			if (taskWasPreviouslyQueued)
				// Try to run the task.
				return (TryDequeue(task) && TryExecuteTask(task));

			// A task that was never queued can run here directly without touching the list.
			return TryExecuteTask(task);
		}

		/// <summary>Attempts to remove a previously scheduled task from the scheduler.</summary>
		/// <param name="task">The task to be removed.</param>
		/// <returns>Whether the task could be found and removed.</returns>
		protected sealed override bool TryDequeue(Task task) {
			// Fails when a worker has already taken the task, which stops it from running twice.
			lock (_tasks)
				return _tasks.Remove(task);
		}

		/// <summary>Gets an enumerable of the tasks queued to the scheduler.</summary>
		/// <returns>An enumerable of the tasks queued to the scheduler.</returns>
		protected sealed override IEnumerable<Task> GetScheduledTasks() {
			bool lockTaken = false;
			try {
				// Only a non-blocking attempt; if another thread holds the lock this throws
				// NotSupportedException.
				Monitor.TryEnter(_tasks, ref lockTaken);
				if (lockTaken)
					return _tasks;
				else
					throw new System.NotSupportedException();
			}
			finally {
				if (lockTaken) Monitor.Exit(_tasks);
			}
		}

		/// <summary>Gets the maximum concurrency level supported by this scheduler.</summary>
		public sealed override int MaximumConcurrencyLevel { get { return _maxDegreeOfParallelism; } }
	}
}
