/*
 * Wraps a JalderiaEventInfo record obtained through an Infrastructure and exposes its fields as
 * read-only properties. ComponentSource is converted to text, and the exception entry is pulled
 * from the record's data map by type name. Refresh re-queries the infrastructure's EventManager
 * under the inherited syncRoot lock and replaces the stored record when the lookup succeeds;
 * otherwise it traces a warning. The getters do not take that lock.
 */
using System.Runtime.CompilerServices;
namespace Jalderia.Sdk.Events
{
    using System;
    using Jalderia.Common;
    using Jalderia.Base.Tracing;
    using System.Diagnostics;

    public class Event : InfrastructureObject
    {
        /// <summary>
        /// Holds the whole record; every public getter reads from it, and only Refresh or the
        /// internal setter replace it.
        /// </summary>
        private JalderiaEventInfo eventInfo;

        #region Constructors

        internal Event(Infrastructure infrastructure, JalderiaEventInfo eventInfo)
            : base(infrastructure)
        {
            this.eventInfo = eventInfo;
        }
        #endregion

        #region Properties

        public long Oid
        {
            get { return this.eventInfo.eventOid; }
        }

        public Int32 Id
        {
            get { return eventInfo.eventId; }
        }

        public JalderiaEventType Type
        {
            get { return eventInfo.type; }
        }

        /// <summary>
        /// Returns id of the task, this event is associated with
        /// </summary>
        public Guid ActivityId
        {
            get { return eventInfo.taskId; }
        }

        public JalderiaEventSeverity Severity
        {
            get { return eventInfo.severity; }
        }

        public DateTime CreationTime
        {
            get { return eventInfo.creationTime; }
        }

        public String TargetComputerName
        {
            get { return this.eventInfo.targetComputerName; }
        }

        public Guid TargetComputerId
        {
            get { return this.eventInfo.targetComputerId; }
        }

        public String SourceComputerName
        {
            get { return this.eventInfo.sourceComputerName; }
        }

        public Guid SourceComputerId
        {
            get { return this.eventInfo.sourceComputerId; }
        }

        public string PolicyName
        {
            get { return this.eventInfo.policyName; }
        }

        public Guid PolicyId
        {
            get { return this.eventInfo.policyId; }
        }

        public string StorageName
        {
            get { return this.eventInfo.storageName; }
        }

        public Guid StorageId
        {
            get { return this.eventInfo.storageId; }
        }

        public JalderiaComponentFlag ComponentId
        {
            get { return this.eventInfo.componentFlag; }
        }

        public string ComponentSource
        {
            get { return this.eventInfo.componentSource.ToString(); }
        }

        public Int32 ThreadId
        {
            get { return this.eventInfo.threadId; }
        }

        public Boolean HasAttachment
        {
            get { return this.eventInfo.hasAttachment; }
        }

        /// <summary>
        /// Information about the exception associated with this event. Empty string if the event does not have information about any exception
        /// </summary>
        public string EventExceptionInfo
        {
            get
            {
                try
                {
                    // The data map is keyed by the simple type name of JalderiaEventExceptionInfo.
                    // A null map or a null stored value surfaces as NullReferenceException and is
                    // mapped to an empty string. Any other exception propagates to the caller.
                    return this.eventInfo.data[typeof(JalderiaEventExceptionInfo).Name].ToString();
                }
                catch (NullReferenceException)
                {
                    return string.Empty;
                }
            }
        }

        public String Message
        {
            get { return this.eventInfo.message; }
        }
        
        internal JalderiaEventInfo EventInfo
        {
            get { return this.eventInfo; }
            set { this.eventInfo = value; }
        }
        #endregion
        #region Methods

        public override void Refresh()
        {
            // Locking syncRoot keeps two refreshes of the same event from interleaving their
            // read-and-replace steps.
            lock (this.syncRoot)
            {
                // A copy of the current record, carrying the event id, is passed by ref and filled
                // by GetEvent; it is stored only when the call returns true.
                JalderiaEventInfo refreshedInfo = this.eventInfo;
                if (this.Infrastructure.EventManager.GetEvent(ref refreshedInfo))
                {
                    EventInfo = refreshedInfo;
                }
                else
                {
                    // On failure the old record is kept and only a warning is traced; the caller
                    // gets no exception and no return value signalling the miss.
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "event with id:{0} cannot be found", this.eventInfo.eventId);
                }
            }
        }

        #endregion
    }
}
