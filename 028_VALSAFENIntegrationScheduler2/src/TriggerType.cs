namespace VALSAFEN.Integration.Scheduler2
{
    /// <summary>
    /// Enumeration for specific trigger types
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// Run once at a specified time
        /// </summary>
        RunOnce = 0,

        /// <summary>
        /// Run daily at a specified time
        /// </summary>
        RunDaily = 1,

        /// <summary>
        /// Run weekly at a specified time
        /// </summary>
        RunWeekly = 2,

        /// <summary>
        /// Run monthly at a specified day, week, and time
        /// </summary>
        RunMonthly = 3,

        /// <summary>
        /// Run monthly on a specific day of the week and at a specificied time
        /// </summary>
        RunMonthlyDOW = 4,

        /// <summary>
        /// Run when the system is idle
        /// </summary>
        OnIdle = 5,

        /// <summary>
        /// Run when the system is started
        /// </summary>
        OnSystemStart = 6,

        /// <summary>
        /// Run when the current user logs on
        /// </summary>
        OnLogon = 7
    }
}
