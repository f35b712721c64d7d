/*
 * Message reporting one progress entry for a task, identified by TaskId and carrying a
 * TaskProgress.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class TaskProgressMessage : Message
    {
        public TaskProgressMessage(JalderiaComponentFlag component, MessageOrigin origin, TaskId taskId, TaskProgress progress)
            : base(component, origin)
        {
            TaskId = taskId;
            Progress = progress;
        }

        protected TaskProgressMessage(TaskProgressMessage message)
            : base(message)
        {
            TaskId = message.TaskId;
            Progress = message.Progress;
        }

        public TaskId TaskId { get; private set; }
        public TaskProgress Progress { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // && binds tighter than ||, so the result is true when the base check passes and
            // either both Progress values are non-null with equal Id, or both are null. One null
            // and one set gives false. TaskId plays no part in the comparison.
            bool result = base.ReplaceableBy(message) && Progress != null && ((TaskProgressMessage) message).Progress != null &&
				Progress.Id == ((TaskProgressMessage)message).Progress.Id ||
				 
				base.ReplaceableBy(message) && Progress == null && ((TaskProgressMessage)message).Progress == null;
            return result;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" progress name:{0};value:{1}", Progress.Name, Progress.Value);
        }

        public override object Clone()
        {
            return new TaskProgressMessage(this);
        }
    }
}
