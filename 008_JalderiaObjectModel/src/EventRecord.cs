/*
 * Holds one event entry as a flat set of public fields so the whole record can be serialized.
 * Callers build it through Create, which fills only the component, severity, type, id and
 * parameters, and then set the other fields one by one. The task timing is stored as a long in
 * TaskTimingBinary and exposed as a nullable DateTime through TaskTiming, which decodes and caches
 * it on first read.
 */
using System;
using System.Xml.Serialization;
using Jalderia.Common;
using Jalderia.ObjectModel.DataStorage;
using Jalderia.ObjectModel.Directory;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class EventRecord
    {
        #region public fields

        public long EventOid;
        public JalderiaEventId EventId;
        public JalderiaEventType EventType;
        public JalderiaEventSeverity Severity;
        public DateTime CreationTime;
        public Guid TargetComputerId;
        public string TargetComputerName;
        public Guid SourceComputerId;
        public string SourceComputerName;
        public Guid PolicyId;
        public string PolicyName;
        public Guid StorageId;
        public string StorageName;
        public JalderiaComponentFlag ComponentFlag;
        public JalderiaComponentSource ComponentSource;
        public int ThreadId;
        public bool HasAttachment;
        public string Message;
        public object Data;
        public string[] AttachmentFiles;
        public Guid TaskId;
        public object[] Parameters;
        public string MessageFormat;
        public long TaskTimingBinary;

        /// <summary>
        /// Cache for the decoded TaskTimingBinary, filled by either the getter or the setter of
        /// TaskTiming.
        /// </summary>
        private DateTime? taskTiming;
        #endregion

        #region public members

        public DateTime? TaskTiming
        {
            get
            {
                // A stored 0 with nothing cached means there is no timing, so null is returned.
                // Any DateTime whose ToBinary form is 0 therefore also reads back as null from a
                // freshly loaded record.
                if (TaskTimingBinary == 0 && !taskTiming.HasValue) return null;
                if (!taskTiming.HasValue)
                {
                    // Decoded only once. Later reads return the cache, so a direct write to
                    // TaskTimingBinary after this point is not seen here until the property setter
                    // runs.
                    taskTiming = DateTime.FromBinary(TaskTimingBinary);
                }
                return taskTiming;
            }
            set
            {
                // Kept in step with the cached field so the persisted form carries the new value.
                TaskTimingBinary = value.HasValue ? value.Value.ToBinary() : 0;
                taskTiming = value;
            }
        }

        #endregion

        #region creation

        internal EventRecord()
        {
        }

        #endregion

        #region public functions

        /// <summary>
        /// Uses the internal constructor, so every other field keeps its default. When no trailing
        /// arguments are passed, Parameters becomes an empty array.
        /// </summary>
        public static EventRecord Create(JalderiaComponentFlag componentFlag, JalderiaEventSeverity severity, JalderiaEventType eventType, JalderiaEventId eventId, params object[] parameters)
        {
            return new EventRecord {ComponentFlag = componentFlag, Severity = severity, EventType = eventType, EventId = eventId, Parameters = parameters};
        }

        #endregion
    }
}
