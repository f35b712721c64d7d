/*
 * Enumerates four recurring intervals, hourly through monthly, plus a single-run option.
 */
namespace VALSAFEN.Integration.Scheduler2
{
    public enum Frequency
    {
        /// <summary>
        /// Values are 0 to 4 in this order, so reordering changes them.
        /// </summary>
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Once
    }
}
