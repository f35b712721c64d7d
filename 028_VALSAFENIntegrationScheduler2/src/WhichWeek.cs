namespace VALSAFEN.Integration.Scheduler2
{
    /// <summary>
    /// Enumeartion for weeks of the month
    /// </summary>
    public enum WhichWeek : short
    {
        /// <summary>First full week of the month</summary>
        FirstWeek = 1,

        /// <summary>Second full week of the month</summary>
        SecondWeek = 2,

        /// <summary>Third full week of the month</summary>
        ThirdWeek = 3,

        /// <summary>Fourth full week of the month</summary>
        FourthWeek = 4,

        /// <summary>Last full week of the month</summary>
        LastWeek = 5
    }
}
