/*
 * Carries a snapshot of a task's progress: the current and maximum value, the sample time and the
 * rate, plus an internal id, name and progress type. These are plain auto-properties whose setters
 * are all internal, so only this assembly fills them in and outside callers can only read them.
 */
using System;
using Jalderia.Sdk.Messaging;
using Jalderia.Base.Tracing;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Tasks
{
	public class TaskProgress
	{
        public long MaxValue
        {
            get;
            internal set;
        }

        public long Value
        {
            get;
            internal set;
        }

        public DateTime Time
        {
            get;
            internal set;
        }

        public double Rate
        {
            get;
            internal set;
        }

        /// <summary>
        /// Id, Name and ProgressType are entirely hidden from outside callers and are usable only
        /// inside this assembly.
        /// </summary>
        internal Guid Id
        {
            get;
            set;
        }

        internal string Name
        {
            get;
            set;
        }

        internal TaskProgressType ProgressType
        {
            get;
            set;
        }
	}
}
