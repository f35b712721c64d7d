/*
 * Maintains the local task tree in Infrastructure.Tasks from task messages: composite tasks sit at
 * the top level and every other task hangs beneath its composite. ReceiveMessagesInternal first
 * resolves the composite root for each TaskMessage. On Add it creates a top-level task or hands
 * the task to CreateOrUpdateSubtask, and on Update it refreshes the composite or again defers to
 * CreateOrUpdateSubtask. That helper searches the already listed subtasks recursively for the
 * parent named by ParentActivityId and appends or refreshes the child there; the method returns
 * true after the batch.
 */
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
        /// Taken only by the Add branch, so Add handling on this receiver runs one message at a
        /// time across threads; Update does not take it.
        /// </summary>
        private readonly object latch = new object ();
        private int level;

        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                // Progress and stage messages pass this filter too, but ReceiveMessagesInternal
                // acts only on TaskMessage.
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

                    // origin is the local composite root: a composite task is found by its own
                    // ActivityId, any other task by its CompositeActivityId. Example: a subtask
                    // whose CompositeActivityId is C resolves to the top-level task whose
                    // ActivityId is C, or to null if C is not held.
                    if (newTask.Id.IsCompositeTask)
                    {
                        origin = this.Infrastructure.Tasks.FirstOrDefault(t => t.ActivityId == newTask.Id.ActivityId);
                    }
                    else
                    {
                        origin = this.Infrastructure.Tasks.FirstOrDefault(t => t.ActivityId == newTask.Id.CompositeActivityId);
                    }

                    // Only Add and Update are handled; a Delete or any other origin leaves the
                    // task tree unchanged.
                    switch (message.Origin)
                    {
                        case MessageOrigin.Add:
                            lock (this.latch)
                            {
                                // Only composite tasks become top-level entries, with no parent;
                                // other tasks are attached under their composite when it is held locally.
                                if (newTask.Id.IsCompositeTask)
                                {
                                    this.Infrastructure.Tasks.AddInternal(new Task(this.Infrastructure, null, newTask));
                                }
                                else if (origin != null)
                                {
                                    // The return value is ignored, so a subtask whose parent
                                    // cannot be placed, like one whose composite is missing, is
                                    // dropped without a trace.
                                    this.CreateOrUpdateSubtask(origin, newTask, true);
                                }
                            }
                            break;
                        case MessageOrigin.Update:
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
                                // Composite tasks are refreshed directly; other tasks are refreshed
                                // within the subtasks of their composite.
                                if (newTask.Id.IsCompositeTask)
                                {
                                    // This lookup finds the same task already held in origin.
                                    this.Infrastructure.Tasks.First(t => t.ActivityId == newTask.Id.ActivityId).RefreshInternal(newTask);
                                }
                                else
                                {
                                    this.CreateOrUpdateSubtask(origin, newTask, false);
                                }
                            }
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Looks for newTask's parent in rootTask and, below it, in the subtasks already listed;
        /// with add true it appends a new child, otherwise it refreshes the child or adds it if
        /// missing. Returns true once the parent was found. Subtasks not yet listed are left for
        /// the next GetSubtasks.
        /// </summary>
        private bool CreateOrUpdateSubtask(Task rootTask, Jalderia.ObjectModel.Task newTask, bool add)
        {
            if (rootTask.Subtasks == null)
            {
                return false;
            }

            if (newTask.Id.ParentActivityId == rootTask.ActivityId)
            {
                Task subtask = rootTask.Subtasks.FirstOrDefault(t1 => t1.ActivityId == newTask.Id.ActivityId);
                // With add true an existing child is left as it is and true is still returned, so
                // a repeated Add changes nothing; with add false a missing child is appended.
                if (subtask == null)
                {
                    rootTask.Subtasks.AddInternal(new Task(this.Infrastructure, rootTask, newTask));
                }
                else if (!add)
                {
                    subtask.RefreshInternal(newTask);
                }

                return true;
            }

            // Depth-first search. Example: newTask at HierarchyLevel 2 with parent P under root R;
            // R is not P, so each child of R whose level is below 2 is tried, and the child whose
            // ActivityId is P appends or refreshes the entry and ends the search with true.
            foreach (Task task in rootTask.Subtasks)
            {
                // Only subtasks above the target's hierarchy level can hold its parent.
                if (task.HierarchyLevel < newTask.Id.HierarchyLevel && CreateOrUpdateSubtask(task, newTask, add))
                {
                    return true;
                }
            }

            return false; // haven't found appropriate task to attach subtask
        }
    }
}
