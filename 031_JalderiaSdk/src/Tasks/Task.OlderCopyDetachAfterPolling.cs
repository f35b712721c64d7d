using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Events;
using Jalderia.Sdk.Messaging;
using Policy = Jalderia.Sdk.Directory.Policies.Policy;

namespace Jalderia.Sdk.Tasks
{
    /// <summary>
    /// <b>Task</b> class contains information about Jalderia task.
    /// </summary>
    public sealed class Task : InfrastructureObservableObject
    {
        /// <summary>
        /// The cached wrappers are built lazily from the current snapshot. Refresh sets them back
        /// to null so the next read rebuilds them from the new snapshot.
        /// </summary>
        private Policy policy;
        private List<TaskResult> results;
        private List<TaskHistory> historyItems;

        /// <summary>
        /// Initializes the <see cref="Task"/> class.
        /// </summary>
        static Task()
        {
            // Registers the [RaisedProperty] members of this type with the base class. A static
            // constructor runs once, before the first Task is created or any static member is
            // used.
            AddRaisedProperties(typeof(Task));
        }

        /// <summary>
        /// Guards objectModelTask and the cached wrappers built from it. Refresh swaps the snapshot
        /// under this lock, so readers never see a half-replaced state.
        /// </summary>
        private readonly object latch = new object();

        private SubtaskCollection subtasks;

        private TaskEventCollection events;

        /// <summary>
        /// The server-side snapshot that every property reads from. It is never null, because the
        /// constructor rejects null.
        /// </summary>
        private ObjectModel.Task objectModelTask;

        /// <summary>
        /// This is null for a task created without a parent, such as one submitted through Create.
        /// </summary>
        private Task parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="Task"/> class.
        /// </summary>
        /// <param name="infrastructure">The infrastructure.</param>
        /// <param name="task">The task.</param>
        /// <exception cref="System.ArgumentNullException">task</exception>
        internal Task(Infrastructure infrastructure, Task parent, ObjectModel.Task task)
            : base(infrastructure)
        {
            // Every property dereferences the snapshot, so a null one is refused here rather than
            // failing later on first access.
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            // The parent is stored as given, with no check that it matches ParentActivityId.
            this.parent = parent;
            objectModelTask = task;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Task"/> class.
        /// </summary>
        /// <param name="infrastructure">The infrastructure.</param>
        /// <param name="task">The task.</param>
        /// <exception cref="System.ArgumentNullException">task</exception>
        internal Task(Infrastructure infrastructure, ObjectModel.Task task) 
            : this(infrastructure, null, task)
        {
        }

        /// <summary>
        /// These are private, so only the TPL wrapper in Create can attach handlers to them.
        /// </summary>
        private event EventHandler<ChangedEventArgs<TaskProgress>> ProgressChanged;

        private event EventHandler<ChangedEventArgs<Task>> Changed;

        /// <summary>
        /// Gets or sets the object model task.
        /// </summary>
        /// <value>The object model task.</value>
        internal ObjectModel.Task ObjectModelTask
        {
            get
            {
                return objectModelTask;
            }
            set
            {
                // Setting the snapshot raises change notifications for all raised properties.
                // Unlike Refresh, it leaves the cached policy, results, history, subtasks and
                // events in place.
                objectModelTask = value;
                NotifyChangedProperties();
            }
        }

        /// <summary>
        /// Gets or sets the subtasks.
        /// </summary>
        /// <value>The subtasks.</value>
        internal SubtaskCollection Subtasks
        {
            get
            {
                return subtasks;
            }
            set
            {
                // This is set by GetSubtasks and cleared by ClearSubtasksCollection and Refresh.
                subtasks = value;
            }
        }

        /// <summary>
        /// Gets the task activity id.
        /// </summary>
        /// <value>The id.</value>
        [RaisedProperty]
        public Guid ActivityId
        {
            get
            {
                // The lock is taken because Refresh and RefreshInternal may replace
                // objectModelTask on another thread, for example the polling loop.
                lock (latch)
                {
                    return objectModelTask.Id.ActivityId;
                }
            }
        }

        /// <summary>
        /// Gets the task parent activity id.
        /// </summary>
        /// <value>The parent activity id.</value>
        [RaisedProperty]
        public Guid ParentActivityId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.ParentActivityId;
                }
            }
        }

        /// <summary>
        /// Gets the task parent activity computer id.
        /// </summary>
        /// <value>The parent activity computer id.</value>
        [RaisedProperty]
        public Guid ParentActivityComputerId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.ParentActivityComputerId;
                }
            }
        }

        /// <summary>
        /// Gets the task root activity id.
        /// </summary>
        /// <value>The root activity id.</value>
        [RaisedProperty]
        public Guid RootActivityId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.RootActivityId;
                }
            }
        }

        /// <summary>
        /// Gets the task root activity computer id.
        /// </summary>
        /// <value>The root activity computer id.</value>
        [RaisedProperty]
        public Guid RootActivityComputerId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.RootActivityComputerId;
                }
            }
        }

        /// <summary>
        /// Gets the policy id.
        /// </summary>
        /// <value>The policy id.</value>
        [RaisedProperty]
        public Guid PolicyId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.PolicyId;
                }
            }
        }

        /// <summary>
        /// Gets the computer id.
        /// </summary>
        /// <value>The computer id.</value>
        [RaisedProperty]
        public Guid ComputerId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.ComputerId;
                }
            }
        }

        /// <summary>
        /// Gets the component id.
        /// </summary>
        /// <value>The component id.</value>
        [RaisedProperty]
        public ComponentId ComponentId
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.Component;
                }
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        [RaisedProperty]
        public TaskState State
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.State;
                }
            }
        }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        [RaisedProperty]
        public DateTime CreationTime
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.CreationTime;
                }
            }
        }

        /// <summary>
        /// Gets the modification time.
        /// </summary>
        /// <value>The modification time.</value>
        [RaisedProperty]
        public DateTime ModificationTime
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.ModificationTime;
                }
            }
        }

        /// <summary>
        /// Gets the creation time of the highest level task
        /// For subtasks this is the creation time of the task at the request of which subtasks were created
        /// For all other tasks (including policy tasks, agent tasks) this is its own creation time
        /// </summary>
        /// <value>The task timing.</value>
        [RaisedProperty]
        public DateTime TaskTiming
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.TaskTiming;
                }
            }
        }
        
        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>The target.</value>
        [RaisedProperty]
        public string Target
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Target;
                }
            }
        }
        
        /// <summary>
        /// Gets the stage.
        /// </summary>
        /// <value>The stage.</value>
        [RaisedProperty]
        public string Stage
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Stage;
                }
            }
        }

        /// <summary>
        /// Gets the subtask count.
        /// </summary>
        /// <value>The subtask count.</value>
        [RaisedProperty]
        public int SubtaskCount
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.SubtaskCount;
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating whether this task is a subtask of external task
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is loose; otherwise, <c>false</c>.
        /// </value>
        [RaisedProperty]
        public bool IsLoose
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.IsLoose;
                }
            }
        }


        /// <summary>
        /// Gets the level of the nesting in task hierarchy (0 for external tasks, 1 and above for subtasks).
        /// </summary>
        /// <value>The level of the hierarchy.</value>
        [RaisedProperty]
        public int HierarchyLevel
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.Id.HierarchyLevel;
                }
            }
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <value>The history.</value>
        [RaisedProperty]
        public IEnumerable<TaskHistory> History
        {
            get
            {
                // The unlocked check skips the lock once the list exists. The second check inside
                // the lock stops two racing readers from both building it.
                if (historyItems == null)
                {
                    lock (latch)
                    {
                        if (historyItems == null)
                        {
                            historyItems = new List<TaskHistory>();
                            // A snapshot without history yields an empty list, not null. Once
                            // read, History never returns null until the next Refresh.
                            if (objectModelTask.History != null)
                            {
                                foreach (var objectHistoryItem in objectModelTask.History)
                                {
                                    var historyItem = new TaskHistory();

                                    historyItem.State = objectHistoryItem.State;
                                    historyItem.Time = objectHistoryItem.Time;
                                    historyItems.Add(historyItem);
                                }
                            }
                        }
                    }
                }

                // The same list instance is returned on every read until Refresh clears it.
                return historyItems;
            }
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime? StartTime
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.StartTime;
                }
            }
        }

        /// <summary>
        /// Gets the finish time.
        /// </summary>
        /// <value>The finish time.</value>
        [RaisedProperty]
        public DateTime? FinishTime
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.FinishTime;
                }
            }
        }

        /// <summary>
        /// Gets the policy.
        /// </summary>
        /// <value>The policy.</value>
        [RaisedProperty]
        public Policy Policy
        {
            get
            {
                lock (latch)
                {
                    // The Policy wrapper is built at most once per snapshot. It stays null when
                    // the server task carries no policy, and in that case this check runs again on
                    // every read.
                    if (policy == null && objectModelTask.Policy != null)
                    {
                        var policyInfo = JalderiaConverter.Policy2Info(objectModelTask.Policy);
                        // The policy type comes from the converted info so the wrapper matches the
                        // server policy.
                        policy = new Policy(Infrastructure, policyInfo.type, true) {PolicyInfo = policyInfo};
                    }
                }

                // The cached reference is returned outside the lock. A concurrent Refresh may null
                // the field, but this reader keeps the instance it already obtained.
                return policy;
            }
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        [RaisedProperty]
        public TaskParams Parameters
        {
            get
            {
                lock (latch)
                {
                    // A new TaskParams wrapper is created on every read, so callers do not share
                    // an instance across reads.
                    return new TaskParams(objectModelTask.Parameters);
                }
            }
        }
         
        /// <summary>
        /// Gets the retry count.
        /// </summary>
        /// <value>The retry count.</value>
        [RaisedProperty]
        public int RetryCount
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.RetryCount;
                }
            }
        }

        /// <summary>
        /// Gets the type of the retry.
        /// </summary>
        /// <value>The type of the retry.</value>
        [RaisedProperty]
        public RetryType RetryType
        {
            get
            {
                lock (latch)
                {
                    // This is a plain numeric cast, so the value is passed through without range
                    // checking.
                    return (RetryType)objectModelTask.RetryType;
                }
            }
        }

        /// <summary>
        /// Gets the retry delay.
        /// </summary>
        /// <value>The retry delay.</value>
        [RaisedProperty]
        public int RetryDelay
        {
            get
            {
                lock (latch)
                {
                    return objectModelTask.RetryDelay;
                }
            }
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>The progress.</value>
        [RaisedProperty]
        public TaskProgress Progress
        {
            get
            {
                TaskProgress progress = null;

                lock (latch)
                {
                    if (objectModelTask.Progresses != null)
                    {
                        // MaxValue, Rate, Time, Id and Name are taken from the first Total entry.
                        // Only Value combines all Total entries.
                        var objectProgress = objectModelTask.Progresses.FirstOrDefault(objectProgress1 => objectProgress1.ProgressType == TaskProgressType.Total);
                        if (objectProgress != null)
                        {
                            // Value is the average over all Total entries. For example, Total
                            // values 40 and 80 give (40 + 80) / 2 = 60. The divisor is at least 1
                            // because a Total entry was found above.
                            progress = new TaskProgress
                                           {
                                               MaxValue = objectProgress.MaxValue,
                                               Rate = objectProgress.Rate,
                                               Time = objectProgress.Time,
                                               Value = objectModelTask.Progresses.Where(p => p.ProgressType == TaskProgressType.Total).Sum(objectProgress1 => objectProgress1.Value) / objectModelTask.Progresses.Count(p => p.ProgressType == TaskProgressType.Total),
                                               Id = objectProgress.Id,
                                               Name = objectProgress.Name,
                                               ProgressType = objectProgress.ProgressType
                                           };
                        }
                    }
                }

                // When there is no Total entry or no progress list, an all-zero progress with Time
                // = DateTime.MinValue is returned, so this property never returns null.
                if (progress == null)
                {
                    progress = new TaskProgress { MaxValue = 0, Rate = 0, Time = DateTime.MinValue, Value = 0 };
                }

                return progress;
            }
        }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        /// <value>The result status.</value>
        [RaisedProperty]
        public ResultStatus ResultStatus
        {
            get
            {
                lock (latch)
                {
                    return (ResultStatus)objectModelTask.ResultStatus;
                }
            }
        }

        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>The results.</value>
        [RaisedProperty]
        public IEnumerable<TaskResult> Results
        {
            get
            {
                // Results stays null, not empty, when the snapshot has no results.
                if (objectModelTask.Results != null && results == null)
                {
                    lock (latch)
                    {
                        // This second check inside the lock keeps concurrent first readers from
                        // building two lists.
                        if (results == null)
                        {
                            results = new List<TaskResult>();
                            foreach (var objectModelTaskResult in objectModelTask.Results)
                            {
                                var taskResult = new TaskResult(this, objectModelTaskResult);
                                results.Add(taskResult);
                            }
                        }
                    }
                }

                // Each TaskResult holds a back reference to this Task.
                return results;
            }
        }

        /// <summary>
        /// Gets the parent task.
        /// </summary>
        /// <value>The parent task.</value>
        public Task Parent
        {
            get
            {
                return parent;
            }
            internal set
            {
                // Only Parent is raised here. The other properties do not depend on the parent.
                parent = value;
                NotifyPropertyChanged("Parent");
            }
        }

        [RaisedProperty]
        public TaskEventCollection Events
        {
            get
            {
                lock (latch)
                {
                    // The collection is created lazily and recreated after Refresh, so its filter
                    // reads the current snapshot.
                    if (events == null)
                    {
                        events = new TaskEventCollection(this);
                    }

                    return events;
                }
            }
        }

        /// <summary>
        /// Creates and submit the task to Jalderia system.
        /// </summary>
        /// <param name="policy">The policy.</param>
        /// <param name="taskParams">The task params.</param>
        /// <returns>Task wrapper object.</returns>
        /// <exception cref="ArgumentNullException">policy</exception>
        public static Task Create(Policy policy, TaskParams taskParams)
        {
            // Only the policy is required. A null taskParams is submitted as null parameters.
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }

            try
            {
                // The SDK policy info is converted to the object-model form that the task manager
                // accepts.
                Jalderia.ObjectModel.Policy objectModelPolicy = JalderiaConverter.Info2Policy(policy.PolicyInfo);
                Jalderia.ObjectModel.Task objectModelTask = policy.Infrastructure.TaskManager.SubmitTask(objectModelPolicy, taskParams == null ? null : taskParams.Parameters);
                
                // The wrapper is created from the snapshot returned by SubmitTask, so it starts
                // with the server-assigned id.
                Task task = new Task(policy.Infrastructure, objectModelTask);
                // The new task is registered in the infrastructure task collection so later
                // updates can reach it through RefreshInternal.
                policy.Infrastructure.Tasks.AddInternal(task);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "a new task has been started successfully, policy id:{0}, name:{1}, type:{2}", 
                    policy.Id, policy.Name, policy.PolicyType);

                return task;
            }
            catch (Exception e)
            {
                // The failure is traced with the policy identity and then rethrown unchanged, with
                // its original stack trace kept.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot start a new task, policy id:{0}, name:{1}", policy.Id, policy.Name);
                throw;
            }
        }

        /// <summary>
        /// Creates and starts a TPL task that polls the given task every five seconds until it completes.
        /// The given task is cancelled when cancellation is requested.
        /// </summary>
        /// <param name="task">The task to watch.</param>
        /// <param name="progressHandler">The progress changed handler.</param>
        /// <param name="taskHandler">The task changed handler.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A TPL task that completes when the watched task completes.</returns>
        public static System.Threading.Tasks.Task Create(Task task, 
           EventHandler<ChangedEventArgs<TaskProgress>> progressHandler,
           EventHandler<ChangedEventArgs<Task>> taskHandler, System.Threading.CancellationToken cancellationToken)
        {
            // The token is also passed to the TPL task, so the task is marked cancelled without
            // running the loop if the token is already set when the task is scheduled.
            System.Threading.Tasks.Task tplTask = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        // The loop ends when the server reports the TaskCompleted flag, or when
                        // cancellation is requested.
                        while (!task.State.HasFlag(TaskState.TaskCompleted))
                        {
                            // A cancellation request is forwarded to the server and then ends the
                            // loop. It is checked before each sleep, so it is seen within one
                            // five-second interval.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                task.Cancel();
                                cancellationToken.ThrowIfCancellationRequested();
                            }

                            // This blocks a pool thread for 5000 ms between polls.
                            System.Threading.Thread.Sleep(5000);
                            // Refresh fetches a new snapshot. If the task is missing on the
                            // server, the old state is kept and polling goes on.
                            task.Refresh();
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is rethrown after tracing, so the returned TPL task ends
                        // faulted with it, or cancelled for a cancellation request.
                        Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, string.Empty);
                        throw;
                    }
                    finally
                    {
                        // The handlers are detached once polling ends.
                        if (progressHandler != null)
                        {
                            task.ProgressChanged -= progressHandler;
                        }

                        if (taskHandler != null)
                        {
                            task.Changed -= taskHandler;
                        }
                    }
                }
                , cancellationToken);

            if (progressHandler != null)
            {
                task.ProgressChanged += progressHandler;
            }

            if (taskHandler != null)
            {
                task.Changed += taskHandler;
            }

            try
            {
                // Start schedules the task on the default scheduler. It throws if the task was
                // already started or cannot be scheduled.
                tplTask.Start();
            }
            catch (Exception e)
            {

                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, string.Empty);
                // The task never ran, so the handlers are detached here and it is disposed before
                // the start failure is rethrown.
                if (progressHandler != null)
                {
                    task.ProgressChanged -= progressHandler;
                }

                if (taskHandler != null)
                {
                    task.Changed -= taskHandler;
                }

                tplTask.Dispose();
                throw;
            }
            
            return tplTask;
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void Cancel()
        {
            // This only sends the cancel request. The local State changes only after a later
            // Refresh.
            lock (latch)
            { 
                Infrastructure.TaskManager.CancelTask(objectModelTask.Id); 
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public override void Refresh()
        {
            lock (latch)
            {
                // The current id is read under the same lock that guards its replacement.
                var objModelTask = Infrastructure.TaskManager.GetTask(objectModelTask.Id);
                if (objModelTask != null)
                {
                    // Cached wrappers are dropped so the next reads rebuild them from the new
                    // snapshot.
                    policy = null;
                    results = null;
                    historyItems = null;
                    subtasks = null;
                    events = null;
                    // The field is assigned directly, so no change notifications are raised here,
                    // unlike in RefreshInternal.
                    objectModelTask = objModelTask;
                }
                else
                {
                    // When the server no longer knows the task, the old snapshot and caches are
                    // kept as they were.
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "task with id:{0} cannot be found", objectModelTask.Id);
                }
            }
        }
        
        /// <summary>
        /// Wraps jalderia task into .NET Task
        /// </summary>
        /// <param name="progressHandler">The progress changed handler.</param>
        /// <param name="taskHandler">The task changed handler.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>NET task instance</returns>
        public System.Threading.Tasks.Task GetTplTask(EventHandler<ChangedEventArgs<TaskProgress>> progressHandler,
            EventHandler<ChangedEventArgs<Task>> taskHandler, System.Threading.CancellationToken cancellationToken)
        {
            return Create(this, progressHandler, taskHandler, cancellationToken);
        }

        /// <summary>
        /// Gets the subtasks for the task.
        /// </summary>
        /// <returns>The subtask collection.</returns>
        public SubtaskCollection GetSubtasks()
        {
            // Each call creates a new collection for the current id and replaces any collection
            // stored earlier.
            var subtasksCollection = new SubtaskCollection(Infrastructure, objectModelTask.Id);
            Subtasks = subtasksCollection;
            return subtasksCollection;
        }

        /// <summary>
        /// Clears the subtasks collection.
        /// </summary>
        public void ClearSubtasksCollection()
        {
            // This drops only the local reference. Nothing is sent to the server.
            Subtasks = null;
        }

        internal ITaskResultData GetResults()
        {
            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "try to retrieve task results, id:{0}", objectModelTask.Id);

            // An empty ComputerId skips the executor lookup and goes straight to the admin task
            // manager.
            if (ComputerId != Guid.Empty)
            {
                // The computer is found only among the computers the infrastructure already knows.
                var computer = Infrastructure.Computers.FirstOrDefault(comp => comp.Id == ComputerId);
                if (computer != null)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "computer, task executor found, id:{0} name:{1}", computer.Id, computer.MachineName);
                    // This asks the executing computer's own task manager for the result data.
                    var taskManager = (ITaskManager)computer.ComponentManager.GetComponent(JalderiaComponentFlag.TaskManager);

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "task manager from executor retrieved. Trying to retrieve results...");
                    return taskManager.GetTaskResultData(objectModelTask.Id);
                }
            }

            // This fallback is used when the computer id is empty or the computer is not in
            // Infrastructure.Computers.
            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "computer, task executor not found, id:{0}. Trying to retrieve results from admin task manager...", ComputerId);
            return Infrastructure.TaskManager.GetTaskResultData(objectModelTask.Id);
        }

        internal void RefreshInternal(ObjectModel.Task objectTask)
        {
            // The snapshot is swapped under the lock. The setter raises change notifications while
            // the lock is held.
            lock(latch)
            {
                policy = null;
                results = null;
                historyItems = null;
                ObjectModelTask = objectTask;
            }

            // The trace reads from the argument, not the field, so a later concurrent swap does
            // not change what is logged.
            Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "task has been refreshed at the local collection, task id:{0}, creationTime {1}", objectTask.Id.ActivityId, objectTask.CreationTime);
        }
    }

    /// <summary>
    /// The collection of task events.
    /// </summary>
    public sealed class TaskEventCollection : EventCollection
    {
        private readonly Task task;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskEventCollection"/> class.
        /// </summary>
        /// <param name="task">The task.</param>
        internal TaskEventCollection(Task task)
            : base(task.Infrastructure)
        {
            this.task = task;
        }

        /// <summary>
        /// Get the task.
        /// </summary>
        public Task Task
        {
            get { return task; }
        }

        protected override JalderiaSearchFilter<JalderiaEventField> EventSearchFilter
        {
            get
            {
                // All conditions are combined with AND, so an event must match every filter added
                // here.
                var searchFilters = new List<JalderiaSearchFilter<JalderiaEventField>>();

                var policyFilter = new JalderiaSearchFilter<JalderiaEventField>
                {
                    field = JalderiaEventField.PolicyId,
                    filterOperator = SearchFilterOperator.Equal,
                    value = Task.PolicyId
                };
                searchFilters.Add(policyFilter);

                // TaskTiming is shared by a task and the subtasks it spawned, so this condition
                // together with PolicyId scopes events to one run.
                var taskTimingFilter = new JalderiaSearchFilter<JalderiaEventField>
                {
                    field = JalderiaEventField.TaskTiming,
                    filterOperator = SearchFilterOperator.Equal,
                    value = Task.TaskTiming
                };
                searchFilters.Add(taskTimingFilter);

                // The component condition is added only for tasks bound to a computer. Without it,
                // events from every component of the run match.
                if (Task.ComputerId != Guid.Empty)
                {
                    var componentFilter = new JalderiaSearchFilter<JalderiaEventField>
                    {
                        field = JalderiaEventField.ComponentId,
                        filterOperator = SearchFilterOperator.Equal,
                        value = Task.ComponentId
                    };
                    searchFilters.Add(componentFilter);
                }

                // The conditions are wrapped in a single junction node, because the base
                // collection takes one filter.
                var junctionFilter = new JalderiaSearchFilter<JalderiaEventField>
                                         {
                                             filters = searchFilters.ToArray(),
                                             junctionOperator = JunctionOperator.And
                                         };
                return junctionFilter;
            }
        }
    }
}
