/*
 * Wraps a task execution result from the object model for SDK callers. The constructor copies the
 * target name and path, the status, the error and the event id once. The public getters return
 * those fields unchanged, except for a status conversion. ResultEvent is the one lazy member: on
 * first access it fetches the event through the owning task's infrastructure and caches it.
 */
using System;
using Jalderia.Sdk.Events;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Directory;
using Jalderia.Base.Tracing;

namespace Jalderia.Sdk.Tasks
{
    /// <summary>
    /// Represent the result of the task execution
    /// </summary>
    public class TaskResult
    {
        private readonly string targetName;
        private readonly string[] targetPath;
        /// <summary>
        /// Held as the object-model type; the ResultStatus getter converts it on every read.
        /// </summary>
        private readonly ObjectModel.TaskResultStatus resultStatus;
        private readonly Exception error;
        private readonly long eventOid;

        private readonly Task task;
        /// <summary>
        /// Not readonly, because it is filled on the first successful lookup in ResultEvent; it is
        /// never cleared afterwards.
        /// </summary>
        private Event resultEvent;

        /// <summary>
        /// Guards only the lazy load of resultEvent; every other field is immutable after
        /// construction.
        /// </summary>
        private readonly object latch = new object();

        /// <summary>
        /// The task is kept for its ComputerId and Infrastructure, which are needed later to look
        /// up the result event.
        /// </summary>
        internal TaskResult(Task task, ObjectModel.TaskResult result)
        {
            error = result.Error;
            eventOid = result.EventOid;
            resultStatus = result.ResultStatus;
            targetName = result.TargetName;
            targetPath = result.TargetPath;
            this.task = task;
        }

        public string TargetName
        {
            get
            {
                return targetName;
            }
        }

        public string[] TargetPath
        {
            get
            {
                return targetPath;
            }
        }


        public ResultStatus ResultStatus
        {
            get
            {
                // Converts by integer value, so the two enums must keep matching numbers. For
                // example, a stored status with value 3 reads as SuccessWithInfo.
                return (ResultStatus)((int)resultStatus);
            }
        }

        public Exception Error
        {
            get
            {
                return error;
            }
        }

        public Event ResultEvent
        {
            get
            {
                // An event id of zero means the result has no event, and the getter returns null
                // without locking. Otherwise the code checks twice: the unlocked test skips the
                // lock once the event is loaded, and the inner test stops two threads that both
                // saw null from both loading it.
                if (eventOid != 0 && resultEvent == null)
                {
                    lock (latch)
                    {
                        if (resultEvent == null)
                        {
                            var eventInfo = new JalderiaEventInfo
                            {
                                eventOid = eventOid,
                                sourceComputerId = task.ComputerId
                            };

                            // GetEvent fills eventInfo through ref. When it returns false nothing
                            // is cached, so the next access tries the lookup again.
                            if (task.Infrastructure.EventManager.GetEvent(ref eventInfo))
                            {
                                resultEvent = new Event(task.Infrastructure, eventInfo);
                            }
                        }
                    }
                }

                return resultEvent;
            }
        }

        internal long EventOid
        {
            get
            {
                return eventOid;
            }
        }
    }
}
