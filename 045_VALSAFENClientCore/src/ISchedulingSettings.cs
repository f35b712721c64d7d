namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Provides settings for manage tasks scheduling.
    /// </summary>
    public interface ISchedulingSettings
    {
        /// <summary>
        /// Immediately activate missed tasks.
        /// </summary>
        bool RunMissedTasks { get; set; }

        /// <summary>
        /// Wake up PC from sleep when task activated.
        /// </summary>
        bool WakePCToStartTasks { get; set; }

        /// <summary>
        /// Launch tasks only when PC in on A/C power.
        /// </summary>
        bool StartOnACPowerOnly { get; set; }

        /// <summary>
        /// Pause launched tasks if PC switches to battery power.
        /// </summary>
        bool PauseIfACPowerLost { get; set; }
    }
}
