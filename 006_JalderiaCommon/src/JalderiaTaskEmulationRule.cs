/*
 * Serializable description of an emulated task: its duration, progress range, stage count, nested
 * child tasks, end-of-task actions and optional timeouts named for retry, reboot, service crash
 * and network disconnect.
 */
namespace Jalderia.Common
{
    using System;

    [Serializable]
    public sealed class JalderiaTaskEmulationRule
    {
        public Guid Target { get; private set; }
        public TimeSpan Duration { get; set; }
        public UInt64 MaxProgressValue { get; set; }
        public UInt32 StageCount { get; set; }
        public JalderiaTaskEmulationRule[] ChildTasks { get; set; }

        public Boolean IsRebootOnFinish { get; set; }
        public Boolean IsShutdownOnFinish { get; set; }
        public Int32 RetryType { get; set; }

        public TimeSpan? TaskRetryDelayTimeout { get; set; }
        public Int32 TaskResult { get; set; }
        public TimeSpan? RebootTimeout { get; set; }
        public TimeSpan? ServiceCrashTimeout { get; set; }
        public TimeSpan? NetworkDisconnectTimeout { get; set; }
        public TimeSpan? NetworkDisconnectDuration { get; set; }

        public JalderiaTaskEmulationRule()
        {
            // Each new rule gets a fresh random Guid as Target, and only code in this class can
            // change it.
            Target = Guid.NewGuid();
        }
    }
}
