using System;

namespace Operations
{
    /// <summary>
    /// Which lines an operation writes to its log: start, finish and publish (progress) lines.
    /// </summary>
    [Flags]
    public enum ReportLogModes
    {
        /// <summary>
        /// None is 1 rather than 0, so it is a distinct flag and HasFlag(None) is not true for
        /// every value.
        /// </summary>
        None = 1,
        Start = 1 << 1,
        Finish = 1 << 2,
        /// <summary>
        /// Publish also implies Start and Finish, so setting it logs all three phases.
        /// </summary>
        Publish = 1 << 3 | Start | Finish,
        StartAndFinish = Start | Finish,

        /// <summary>
        /// The names that OperationExt and its callers use: OnDebug writes the start line, OnFinish
        /// the finish line.
        /// </summary>
        OnDebug = Start,
        OnFinish = Finish,
        OnEntry = Start,
        LogFinishOnly = Finish,
        LogBoth = StartAndFinish,
        Default = StartAndFinish,
        StartAndEnd = StartAndFinish,
        End = Finish,
        All = Publish,
        AutomaticOpStatusUpdate = StartAndFinish,
        /// <summary>
        /// Log writes the start and finish lines; Report adds the publish lines.
        /// </summary>
        Log = StartAndFinish,
        /// <summary>
        /// The name 051 uses for the start and finish lines in the file log.
        /// </summary>
        File = StartAndFinish,
        Report = Publish,
        /// <summary>
        /// The names 045's backup performers use: BeginToSummary/Normal write the start and finish
        /// lines, Summary only the finish line, NoToData none.
        /// </summary>
        BeginToSummary = StartAndFinish,
        Normal = StartAndFinish,
        Console = StartAndFinish,
        Summary = Finish,
        NoToData = None
    }
}
