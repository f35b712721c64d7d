/*
 * Message carrying a Task. Replacement is decided by the task's Id, and the text form appends that
 * Id to the base text.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class TaskMessage : Message
    {
        public TaskMessage(JalderiaComponentFlag component, MessageOrigin origin, Task task)
            : base(component, origin)
        {
            Task = task;
        }

        protected TaskMessage(TaskMessage message)
            : base(message)
        {
            Task = message.Task;
        }

        public Task Task { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // Only Task.Id is compared, so one message can stand in for another about the same
            // task whatever the rest of the Task holds, provided the base check passes.
            return base.ReplaceableBy(message) && Task.Id == ((TaskMessage)message).Task.Id;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(" task id:{0}", Task.Id);
        }

        public override object Clone()
        {
            return new TaskMessage(this);
        }
    }
}
