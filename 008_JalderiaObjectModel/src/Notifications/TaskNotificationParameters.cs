/*
 * Extends the shared notification settings with task filters: policy types, task state, result
 * status, component flags and hierarchy level.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable]
    public class TaskNotificationParameters : NotificationParameters
    {
        /// <summary>
        /// Holds a single policy type, next to PolicyTypes, which holds an array of them.
        /// </summary>
        [Obsolete]
        public JalderiaPolicyType PolicyType { get; set; }

        public JalderiaPolicyType[] PolicyTypes { get; set; }

        public TaskState State { get; set; }

        public TaskResultStatus ResultStatus { get; set; }

        public JalderiaComponentFlag[] ComponentFlags { get; set; }

        public int HierarchyLevel { get; set; }
    }
}
