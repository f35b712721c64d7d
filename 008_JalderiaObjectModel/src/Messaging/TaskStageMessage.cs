using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    /// <summary>
    /// Represents a message that describes a task execution at a particular execution stage
    /// </summary>
    [Serializable]
    public class TaskStageMessage : Message
    {
        /// <summary>
        /// Initializes a new instance of the TaskStageMessage class
        /// </summary>
        /// <param name="component">A component that generates the message, for example a component flag</param>
        /// <param name="origin">A message origin attribute</param>
        /// <param name="taskId">An identifier that is associated with the task</param>
        /// <param name="stageId">An identifer of a stage where the task is</param>
        /// <param name="parameters">A set of stage parameters</param>
        public TaskStageMessage(JalderiaComponentFlag component, MessageOrigin origin, TaskId taskId, long stageId, object[] parameters)
            : base(component, origin)
        {
            this.TaskId = taskId;
            this.StageId = stageId;
            this.Parameters = parameters;
            // Description starts empty rather than null, so callers can append to it without a
            // null check.
            this.Description = string.Empty;
        }
        /// <summary>
        /// Initializes a new instance of the TaskStageMessage class as a copy of the specified message
        /// </summary>
        /// <param name="message"></param>
        protected TaskStageMessage(TaskStageMessage message)
            : base(message)
        {
            this.TaskId = message.TaskId;
            this.StageId = message.StageId;
            // The parameter array is shared by reference, so a clone and its source see the same
            // elements.
            this.Parameters = message.Parameters;
            this.Description = message.Description;
        }

        /// <summary>
        /// Gets an identifier that is associated with the task
        /// </summary>
        public TaskId TaskId { get; private set; }
        /// <summary>
        /// Gets an identifer of a stage where the task is
        /// </summary>
        public long StageId { get; private set; }
        /// <summary>
        /// Gets a set of stage parameters
        /// </summary>
        public object[] Parameters { get; private set; }

        /// <summary>
        /// Gets or sets a string description that gives detailed information about the task state
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Replaces a message with another message
        /// </summary>
        /// <param name="message">Message instance that will replace the current</param>
        /// <returns>True if the message can be replaced with the specified one, false - otherwise</returns>
        public override bool ReplaceableBy(Message message)
        {
            // The cast runs only when the base check passes. Stage is ignored, so any stage
            // message for the same task may replace another.
            return base.ReplaceableBy(message) && this.TaskId == ((TaskStageMessage)message).TaskId;
        }
        /// <summary>
        /// Converts the value of this instance of the TaskStageMessage class to a human-readable string form
        /// </summary>
        /// <returns>A human-readable string form of the object</returns>
        public override string ToString()
        {
            // The stage id is appended to the base text. Parameters and description are left out.
            return base.ToString() + string.Format(" StageId:{0}", this.StageId);
        }

        /// <summary>
        /// Initializes a new instance of the TaskStageMessage class as a copy of the current message
        /// </summary>
        /// <returns>A copy of the message instance</returns>
        public override object Clone()
        {
            // This always builds a TaskStageMessage, so a subclass that keeps this override clones
            // as the base type.
            return new TaskStageMessage(this);
        }
    }
}
