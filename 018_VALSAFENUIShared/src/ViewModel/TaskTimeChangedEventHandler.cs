using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace VALSAFEN.UI.Shared.ViewModel
{
    /// <summary>
    /// Delegate for notification when a TaskTime is changed.
    /// </summary>
    /// <param name="taskTime">New TaskTime.</param>
    public delegate void TaskTimeChangedEventHandler(TaskTimeBase taskTime);
}
