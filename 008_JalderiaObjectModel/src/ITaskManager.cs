/*
 * Declares remote task control. SubmitTask starts work from a policy given by id or object,
 * optionally for one component at a set time, and returns the Task. Callers then follow it by
 * TaskId through GetTask, WaitTask, EnumTasks or the TaskStateChanged event, and stop it with
 * CancelTask or TryCancelTask.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface ITaskManager
    {
        // raised when components complete certain task and database changed
        [AllowedRole(Permission.Read)] event EventHandler<ChangedEventArgs<Task>> TaskStateChanged;

        // execute new task from the Policy
        [AllowedRole(Permission.Execute)] Task SubmitTask(Guid policyId, Hashtable parameters);
        [AllowedRole(Permission.Execute)] Task SubmitTask(Policy policy, Hashtable parameters);

        [AllowedRole(Permission.Execute)] Task SubmitTask(Guid policyId, JalderiaComponentFlag component,
            DateTime taskTiming, Hashtable parameters);

        [AllowedRole(Permission.Execute)] Task SubmitTask(Policy policy, JalderiaComponentFlag component,
            DateTime taskTiming, Hashtable parameters);


        // retrieve all tasks
        [AllowedRole(Permission.Read)] IEnumerable<Task> EnumTasks(TaskId rootTaskId );

        // retrieve all TaskDetach objects
        [AllowedRole(Permission.Read)] IEnumerable<Task> EnumTasks( );

        [AllowedRole(Permission.Read)] Task GetTask(TaskId taskId );
        
        [AllowedRole(Permission.Read)] Task GetRootTask(TaskId taskId);

        [AllowedRole(Permission.Execute)] void CancelTask( TaskId taskId );

        // ms timeout = -1 means infinite timeout
        [AllowedRole(Permission.Read)] bool WaitTask( TaskId taskId, int timeout );

        [AllowedRole(Permission.Read)] IEnumerable<Task> EnumTasks(SearchFilter filter, bool onlyLastTaskForEachPolicy);
        /// <summary>
        /// The result is IDisposable, so the caller reads Value and then disposes it.
        /// </summary>
        [AllowedRole(Permission.Read)] ITaskResultData GetTaskResultData(TaskId taskId);

        /// <summary>
        /// Unlike CancelTask, which returns nothing, this returns a bool result.
        /// </summary>
        [AllowedRole(Permission.Execute)] bool TryCancelTask(TaskId taskId);
        /// <summary>
        /// Looks a task up by activity Guid rather than by TaskId.
        /// </summary>
        [AllowedRole(Permission.Read)] Task GetTask(Guid activityId);
    }
}
