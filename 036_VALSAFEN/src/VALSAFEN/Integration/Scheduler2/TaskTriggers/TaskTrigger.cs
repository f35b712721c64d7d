/*
 * Gives every trigger one shape as a read-only collection of single triggers, so callers can
 * enumerate any trigger the same way. TaskTriggerMulti keeps an ordered list of single triggers
 * that can be added to or cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.Integration.Scheduler2.TaskTriggers
{
    public abstract class TaskTriggerBase : IReadOnlyCollection<TaskTriggerSingle>
    {

        #region IEnumerable
        public abstract IEnumerator<TaskTriggerSingle> GetEnumerator();
        public abstract int Count { get; }

        /// <summary>
        /// Forwards to the generic enumerator so that typed and untyped enumeration yield the same
        /// items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }

    public class TaskTriggerLogon : TaskTriggerSingle
    {
    }

    public class TaskTriggerMulti : TaskTriggerBase
    {
        /// <summary>
        /// Exposes the backing list itself, so later Add or Clear calls show through this view.
        /// </summary>
        public IReadOnlyCollection<TaskTriggerSingle> Triggers => _triggers;

        private readonly List<TaskTriggerSingle> _triggers = new List<TaskTriggerSingle>();

        public TaskTriggerMulti(params TaskTriggerSingle[] triggers)
        {
            _triggers.AddRange(triggers);
        }

        /// <summary>
        /// Appends in the order given, and duplicates are kept.
        /// </summary>
        public void Add(params TaskTriggerSingle[] taskSchedule)
        {
            _triggers.AddRange(taskSchedule);
        }

        public void Clear()
        {
            _triggers.Clear();
        }

        #region IEnumerable
        public override IEnumerator<TaskTriggerSingle> GetEnumerator()
        {
            return _triggers.GetEnumerator();
        }

        public override int Count => _triggers.Count;
        #endregion
    }
}
