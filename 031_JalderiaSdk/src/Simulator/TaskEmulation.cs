/*
 * Describes a simulated task as a tree of scenario nodes, each holding timing, progress, retry and
 * finish settings behind a per-object lock. Every public setter marks its node dirty, IsDirty also
 * reports dirty children, and clearing it is pushed down the tree. FromJalderiaTaskEmulationRule
 * builds a tree from a JalderiaTaskEmulationRule recursively and then clears the dirty flags.
 * ToJalderiaTaskEmulationRule checks the parent links and converts the tree back. A child learns
 * its parent only through the constructor that takes one, and the conversion back relies on that
 * link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Simulator
{
    /// <summary>
    /// Класс, описывающий сценарий задачи.
    /// <para>Используется в симуляторе и вэб-клиенте. </para>
    /// </summary>
    public sealed class TaskEmulation
    {
        /// <summary>
        /// Guards every field below; each node has its own, and IsDirty takes the children's locks
        /// while holding this one.
        /// </summary>
        readonly object latch = new object();
        private ICollection<TaskEmulation> childTasks;
        private TimeSpan duration;
        private bool isDirty;
        private bool isRebootOnFinish;
        private bool isShutdownOnFinish;
        private ulong maxProgressValue;
        private TimeSpan? networkDisconnectDuration;
        private TimeSpan? networkDisconnectTimeout;
        private TimeSpan? rebootTimeout;
        private TaskRetryType retryType;
        private TimeSpan? serviceCrashTimeout;
        private uint stageCount;
        private ResultStatus taskResult;
        private TimeSpan? taskRetryDelayTimeout;

        /// <summary>
        /// Создает сценарий корневой задачи.
        /// </summary>
        public TaskEmulation()
        {
            // A root starts with an empty, writable List, so ChildTasks is non-null unless a
            // caller assigns null.
            ChildTasks=new List<TaskEmulation>();
        }
        /// <summary>
        /// Создает сценарий дочерней задачи.
        /// </summary>
        /// <param name="parentTask"></param>
        public TaskEmulation(TaskEmulation parentTask):this()
        {
            // The parent is only recorded here; the new task is not added to
            // parentTask.ChildTasks, so the caller must add it.
            if (parentTask == null)
                throw new ArgumentNullException("parentTask");
            ParentTask = parentTask;
        }
        /// <summary>
        /// Дочерние сценарии выполнения задач
        /// </summary>
        public ICollection<TaskEmulation> ChildTasks
        {
            get
            {
                lock (latch)
                {
                    return childTasks;
                }
            }
            // Replaces the whole collection and marks this node dirty; the children's own dirty
            // flags are left as they are.
            set
            {
                lock (latch)
                {
                    childTasks = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan Duration
        {
            get
            {
                lock (latch)
                {
                    return duration;
                }
            }
            set
            {
                lock (latch)
                {
                    duration = value;
                    IsDirty = true;
                }
            }
        }

        public bool IsDirty
        {
            get
            {
                lock (latch)
                {
                    // Dirtiness bubbles up when read: for example, setting Duration on a
                    // grandchild makes it, its parent and the root all report true, even though
                    // the upper two nodes' own flags stay clean.
                    return isDirty || (ChildTasks != null && ChildTasks.Any(childTask => childTask.IsDirty));
                }
            }
            private set
            {
                lock (latch)
                {
                    isDirty = value;
                    if (ChildTasks != null)
                    {
                        // Only clearing propagates: false resets every descendant recursively,
                        // while true marks just this node.
                        if (!value)
                        {
                            foreach (TaskEmulation childTask in ChildTasks)
                            {
                                childTask.IsDirty = false;
                            }
                        }
                    }
                }
            }
        }

        public bool IsRebootOnFinish
        {
            get
            {
                lock (latch)
                {
                    return isRebootOnFinish;
                }
            }
            set
            {
                lock (latch)
                {
                    isRebootOnFinish = value;
                    // Reboot and shutdown exclude each other. The nested setter takes the same
                    // latch again, which Monitor allows on the same thread, and because it is
                    // called with false it does not call back here.
                    if(value)
                        IsShutdownOnFinish = false;
                    IsDirty = true;
                }
            }
        }

        public bool IsShutdownOnFinish
        {
            get
            {
                lock (latch)
                {
                    return isShutdownOnFinish;
                }
            }
            set
            {
                lock (latch)
                {
                    isShutdownOnFinish = value;
                    // Mirror of IsRebootOnFinish: a true value here clears the reboot flag.
                    if (value)
                        IsRebootOnFinish = false;
                    IsDirty = true;
                }
            }
        }

        public ulong MaxProgressValue
        {
            get
            {
                lock (latch)
                {
                    return maxProgressValue;
                }
            }
            set
            {
                lock (latch)
                {
                    maxProgressValue = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan? NetworkDisconnectDuration
        {
            get
            {
                lock (latch)
                {
                    return networkDisconnectDuration;
                }
            }
            set
            {
                lock (latch)
                {
                    networkDisconnectDuration = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan? NetworkDisconnectTimeout
        {
            get
            {
                lock (latch)
                {
                    return networkDisconnectTimeout;
                }
            }
            set
            {
                lock (latch)
                {
                    networkDisconnectTimeout = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Null for a root; set only by the constructor that takes a parent, so a node cannot be
        /// moved to another parent later.
        /// </summary>
        public TaskEmulation ParentTask { get; private set; }

        public TimeSpan? RebootTimeout
        {
            get
            {
                lock (latch)
                {
                    return rebootTimeout;
                }
            }
            set
            {
                lock (latch)
                {
                    rebootTimeout = value;
                    IsDirty = true;
                }
            }
        }

        public TaskRetryType RetryType
        {
            get
            {
                lock (latch)
                {
                    return retryType;
                }
            }
            set
            {
                lock (latch)
                {
                    retryType = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan? ServiceCrashTimeout
        {
            get
            {
                lock (latch)
                {
                    return serviceCrashTimeout;
                }
            }
            set
            {
                lock (latch)
                {
                    serviceCrashTimeout = value;
                    IsDirty = true;
                }
            }
        }

        public uint StageCount
        {
            get
            {
                lock (latch)
                {
                    return stageCount;
                }
            }
            set
            {
                lock (latch)
                {
                    stageCount = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Has no public setter; FromJalderiaTaskEmulationRule copies it from the rule.
        /// </summary>
        public Guid Target { get; private set; }

        public ResultStatus TaskResult
        {
            get
            {
                lock (latch)
                {
                    return taskResult;
                }
            }
            set
            {
                lock (latch)
                {
                    taskResult = value;
                    IsDirty = true;
                }
            }
        }

        public TimeSpan? TaskRetryDelayTimeout
        {
            get
            {
                lock (latch)
                {
                    return taskRetryDelayTimeout;
                }
            }
            set
            {
                lock (latch)
                {
                    taskRetryDelayTimeout = value;
                    IsDirty = true;
                }
            }
        }

        internal static TaskEmulation FromJalderiaTaskEmulationRule(JalderiaTaskEmulationRule jalderiaRule, TaskEmulation parent)
        {
            // The node is created before its children so that each child can be given it as
            // parent.
            var task = parent == null?new TaskEmulation():new TaskEmulation(parent);
            // ChildTasks becomes an array here, and an array is fixed-size as an ICollection, so
            // Add and Remove on a loaded tree throw NotSupportedException; assign a new collection
            // instead. A null jalderiaRule.ChildTasks makes Select throw ArgumentNullException.
            task.ChildTasks = jalderiaRule.ChildTasks.Select(childRule=>FromJalderiaTaskEmulationRule(childRule, task)).ToArray();
            task.Duration = jalderiaRule.Duration;
            task.IsRebootOnFinish = jalderiaRule.IsRebootOnFinish;
            // Order matters: if the rule has both reboot and shutdown set, this line clears the
            // reboot flag, so the loaded node ends with IsShutdownOnFinish true and
            // IsRebootOnFinish false.
            task.IsShutdownOnFinish = jalderiaRule.IsShutdownOnFinish;
            task.MaxProgressValue = jalderiaRule.MaxProgressValue;
            task.NetworkDisconnectTimeout = jalderiaRule.NetworkDisconnectTimeout;
            task.NetworkDisconnectDuration = jalderiaRule.NetworkDisconnectDuration;
            task.RebootTimeout = jalderiaRule.RebootTimeout;
            // The rule stores the retry type as a number; the cast through long turns it back into
            // TaskRetryType, and the reverse conversion writes it with an int cast.
            task.RetryType = (TaskRetryType) (long) jalderiaRule.RetryType;
            task.ServiceCrashTimeout = jalderiaRule.ServiceCrashTimeout;
            task.StageCount = jalderiaRule.StageCount;
            task.TaskResult=(ResultStatus) jalderiaRule.TaskResult;
            task.TaskRetryDelayTimeout = jalderiaRule.TaskRetryDelayTimeout;
            task.Target = jalderiaRule.Target;
            // Runs last because every setter above marked the node dirty; clearing also resets the
            // children already built, so a freshly loaded tree reports IsDirty false.
            task.IsDirty = false;
            return task;
        }

        internal JalderiaTaskEmulationRule ToJalderiaTaskEmulationRule()
        {
            var visited=new List<TaskEmulation>();
            // Walks the ancestor chain and throws if any ancestor repeats, so a parent loop fails
            // here instead of looping forever.
            for (TaskEmulation t = ParentTask; t != null; t=t.ParentTask )
            {
                if (visited.Contains(t))
                    throw new InvalidOperationException("Cycle in task emulation tree detected");
                visited.Add(t);
            }
            if (ChildTasks != null)
            {
                // A child must name this node as its parent: a node made with the parameterless
                // constructor and then added to ChildTasks makes the conversion throw.
                foreach (TaskEmulation childTask in ChildTasks)
                {
                    if(childTask.ParentTask!=this)
                        throw new InvalidOperationException("Child task has incorrect parent");    
                }
            }
            
            var rule=new JalderiaTaskEmulationRule
                         {
                             ChildTasks =
                                 ChildTasks != null
                                     ? ChildTasks.Select(childTask => childTask.ToJalderiaTaskEmulationRule()).ToArray()
                                     : null,
                             Duration = Duration,
                             IsRebootOnFinish = IsRebootOnFinish,
                             IsShutdownOnFinish = IsShutdownOnFinish,
                             MaxProgressValue = MaxProgressValue,
                             NetworkDisconnectTimeout = NetworkDisconnectTimeout,
                             NetworkDisconnectDuration = NetworkDisconnectDuration,
                             RebootTimeout = RebootTimeout,
                             RetryType = (int) RetryType,
                             ServiceCrashTimeout = ServiceCrashTimeout,
                             StageCount = StageCount,
                             TaskResult = (int) TaskResult,
                             TaskRetryDelayTimeout = TaskRetryDelayTimeout
                         };
            Target = rule.Target;
            return rule;
        }
    }
}
