namespace Jalderia.Sdk.Messaging
{
    using Jalderia.Base.Tracing;
    using Jalderia.Common;
    using Jalderia.ObjectModel.Messaging;
    using Jalderia.Sdk.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class TaskMessageReceiver : MessageReceiverHelper
    {
        /// <summary>
        /// Lock object taken around task adds.
        /// </summary>
        private readonly object latch = new object ();
        private int level;

        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                // Plain task, progress and stage messages are all subscribed to, but only
                // TaskMessage is handled below.
                filter.AddCriterion(JalderiaComponentFlag.Tasks, typeof(TaskMessage));
                filter.AddCriterion(JalderiaComponentFlag.Tasks, typeof(TaskProgressMessage));
                filter.AddCriterion(JalderiaComponentFlag.Tasks, typeof(TaskStageMessage));
                return filter;
            }
            private set
            {
            }
        }

        private static MessageSubscriptionProperties Properties
        {
            get
            {
                MessageSubscriptionProperties properites = new MessageSubscriptionProperties() {
                    DeliveryDelay = 1,
                    MessageFilter = Filter
                };

                return properites;
            }
        }

        internal TaskMessageReceiver(Infrastructure infrastructure)
            : base(infrastructure, Properties)
        {
        }

        protected override bool ReceiveMessagesInternal(Guid subscriptionId, IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                if (message is TaskMessage)
                {
                    Task origin;
                    Jalderia.ObjectModel.Task newTask = ((TaskMessage)message).Task;

                    // Composite tasks are looked up by their own ActivityId; other tasks by the
                    // CompositeActivityId of the composite that holds them.
                    if (newTask.Id.IsCompositeTask)
                    {
                        origin = this.Infrastructure.Tasks.FirstOrDefault(t => t.ActivityId == newTask.Id.ActivityId);
                    }
                    else
                    {
                        origin = this.Infrastructure.Tasks.FirstOrDefault(t => t.ActivityId == newTask.Id.CompositeActivityId);
                    }

                    switch (message.Origin)
                    {
                        case MessageOrigin.Add:
                            // Adds are serialized so two batches cannot add the same task at once.
                            lock (this.latch)
                            {
                                // Only composite tasks become top-level entries, with no parent;
                                // adds for other tasks are ignored.
                                if (newTask.Id.IsCompositeTask)
                                {
                                    this.Infrastructure.Tasks.AddInternal(new Task(this.Infrastructure, null, newTask));
                                }
                            }
                            break;
                        case MessageOrigin.Update:
                            // When the task (or, for a subtask, its composite) is not held
                            // locally, only an error is traced.
                            if (origin == null)
                            {
                                TraceSourceExtension.TraceMessage(
                                    Infrastructure.TraceSource,
                                    System.Diagnostics.TraceEventType.Error, 
                                    "cannot update task because task hasn't been found at local collection, task id:{0}",
                                    newTask.Id);
                            }
                            else
                            {
                                // Only composite tasks are refreshed; updates for other tasks are
                                // not applied even when their composite is found.
                                if (newTask.Id.IsCompositeTask)
                                {
                                    this.Infrastructure.Tasks.First(t => t.ActivityId == newTask.Id.ActivityId).RefreshInternal(newTask);
                                }
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the subtasks of rootTask looking for newTask's parent; with add true it appends a
        /// new child, otherwise it refreshes the child or adds it if missing. Returns true once a
        /// level was descended into or the parent was found.
        /// </summary>
        private bool CreateOrUpdateSubtask(Task rootTask, Jalderia.ObjectModel.Task newTask, bool add)
        {
            foreach (Task task in rootTask.Subtasks)
            {
                // A subtask above the target's hierarchy level is descended into, and the walk
                // stops at the first such subtask whatever the recursive call returns.
                if (task.HierarchyLevel < newTask.Id.HierarchyLevel)
                {
                    if (task.Subtasks != null)
                    {
                        CreateOrUpdateSubtask(task, newTask, add);
                    }

                    return true; // level changed
                }
                else
                {
                    if (newTask.Id.ParentActivityId == task.ActivityId)
                    {
                        if (add)
                        {
                            if (task.Subtasks != null)
                            {
                                task.Subtasks.AddInternal(new Task(this.Infrastructure, task, newTask));
                            }
                        }
                        else
                        {
                            if (task.Subtasks != null)
                            {
                                if (task.Subtasks.FirstOrDefault(t1 => t1.ActivityId == newTask.Id.ActivityId) == null)
                                {
                                    // On this path the new task gets task.Parent as its parent,
                                    // while the add path passes task itself.
                                    task.Subtasks.AddInternal(new Task(this.Infrastructure, task.Parent, newTask));
                                }
                                else
                                {
                                    task.Subtasks.First(t1 => t1.ActivityId == newTask.Id.ActivityId).RefreshInternal(newTask);
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            return false; // haven't found appropriate task to attach subtask
        }
    }
}
