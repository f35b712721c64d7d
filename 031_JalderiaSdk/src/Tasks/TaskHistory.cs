/*
 * One entry of a task's state history, a state and its time, read-only outside this assembly.
 */
using System;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Tasks
{
    public class TaskHistory
    {
        public TaskState State { get; internal set; }
        public DateTime Time { get; internal set; }
    }
}
