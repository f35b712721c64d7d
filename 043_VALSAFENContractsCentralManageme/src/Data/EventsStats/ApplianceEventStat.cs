using System;

namespace VALSAFEN.Contracts.CentralManagement.Data.EventsStats
{
    /// <summary>
    /// Event counts for one appliance, grouped by indicator.
    /// </summary>
    public class ApplianceEventStat
    {
        /// <summary>
        /// Appliance identification number
        /// </summary>
        public Guid ApplianceId { get; set; }

        /// <summary>
        /// Number of events with OK indicator
        /// </summary>
        public int EventOkCount { get; set; }

        /// <summary>
        /// Number of events with Warn indicator
        /// </summary>
        public int EventWarnCount { get; set; }

        /// <summary>
        /// Number of events with Error indicator
        /// </summary>
        public int EventErrorCount { get; set; }
    }
}
