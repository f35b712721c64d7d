using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    [Flags]
    public enum TaskState : long
    {
        None         = 0x0000,
        Running      = 0x0001,
        Canceled     = 0x0002,
        Finished     = 0x0004,
        /// <summary>
        /// TaskState is a flags enum, so a task can carry several states at once, such as Finished
        /// | Retried.
        /// </summary>
        Retried      = 0x0008, // means that current task failed and was restarted
        CancelPending= 0x0010, // means that current task cancel that is done at next available moment
        SubmitPending= 0x0020,
        Scheduled    = 0x0040,
        Terminated   = 0x0080,

        /// <summary>
        /// The late states begin at 0x0100, leaving no gap in the bit values.
        /// </summary>
        Neglected    = 0x0100,
        Expired      = 0x0200,
        Timeout      = 0x0400,
        ShutDown     = 0x0800,
        InProcess = Running,
        Completed = Finished,
        TaskCompleted = Finished,
    }
}
