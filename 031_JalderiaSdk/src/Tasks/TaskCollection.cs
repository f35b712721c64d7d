/*
 * Keeps an observable local list of tasks from the infrastructure's task manager, either every
 * task or those under one root id. Refresh matches entries by activity id: it updates existing
 * wrappers, adds new ones and removes vanished ones. AddInternal appends one task and raises an
 * Add change notification.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Tasks
{
    public class TaskCollection : InfrastructureObservableCollection<Task>
    {
        private Boolean allTasks;
        private TaskId rootId = TaskId.Empty;

        /// <summary>
        /// With allTasks false, rootId stays TaskId.Empty, so Refresh calls
        /// EnumTasks(TaskId.Empty).
        /// </summary>
        internal TaskCollection(Infrastructure infrastructure, Boolean allTasks = false) : base(infrastructure) { this.allTasks = allTasks; }

        internal TaskCollection(Infrastructure infrastructure, TaskId rootId) : base(infrastructure) { this.rootId = rootId; }
        public override void Refresh()
        {
            lock (Latch)
            {
                IEnumerable<ObjectModel.Task> tasks;
                // Materialised so the obsolete check below walks a fixed list instead of
                // enumerating again.
                if (this.allTasks)
                    tasks = this.Infrastructure.TaskManager.EnumTasks().ToList();
                else tasks = this.Infrastructure.TaskManager.EnumTasks(this.rootId).ToList();
                foreach (ObjectModel.Task task in tasks)
                {
                    // Matches on ActivityId. A known wrapper gets its ObjectModelTask replaced; an
                    // unknown task is wrapped in a new Task whose second argument is null.
                    if (List.Any(t => t.ActivityId == task.Id.ActivityId))
                        List.First(t => t.ActivityId == task.Id.ActivityId).ObjectModelTask = task;
                    else
                        List.Add(new Task(this.Infrastructure, null, task));
                }

                // Local tasks whose activity id no longer appears in the fetched list are removed.
                // Refresh itself raises no notification here.
                var obsolete = List.Where(el => tasks.All(t => t.Id.ActivityId != el.ActivityId)).ToList();
                foreach (var task in obsolete) List.Remove(task);
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "task collection has been initialized, tasks count:{0}", List.Count);
            }
        }

        internal void AddInternal(Task task)
        {
            if (task == null) throw new ArgumentNullException("task");

            lock (Latch)
            {
                this.List.Add(task);
            }
            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new task has been added to the local collection, task id:{0}, creationTime {1}", task.ActivityId, task.CreationTime);


            // Raised after the lock is released, so handlers run without holding Latch.
            this.NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, task));
        }
    }
}
