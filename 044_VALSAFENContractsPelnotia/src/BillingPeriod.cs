using System;

namespace VALSAFEN.Contracts.Pelnotia
{
    /// <summary>
    /// Represents the way the user account is billed
    /// </summary>
    [Serializable]
    public enum BillingPeriod
    {
        /// <summary>
        /// Charge account each month
        /// </summary>
        Monthly = 0,

        /// <summary>
        /// Charge account each year
        /// </summary>
        OneYear = 1,

        /// <summary>
        /// Charge account every two years
        /// </summary>
        TwoYears = 2,

        /// <summary>
        /// Charge account every three years
        /// </summary>
        ThreeYears = 3,

        /// <summary>
        /// The account is in trial mode
        /// </summary>
        Trial = 4,

        /// <summary>
        /// The account is in unknown state
        /// </summary>
        Unknown = 5
    }
}
