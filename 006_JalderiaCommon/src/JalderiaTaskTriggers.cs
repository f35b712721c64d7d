using System;

namespace Jalderia.Common
{
    /// <summary>
    /// What started a task (task execution message).
    /// </summary>
    [Serializable]
    public enum JalderiaTaskExecutionTrigger
    {
    }

    /// <summary>
    /// What cancelled a task (task cancellation message).
    /// </summary>
    [Serializable]
    public enum JalderiaTaskCancellationTrigger
    {
    }
}
