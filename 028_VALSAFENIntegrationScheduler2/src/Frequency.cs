/*
 * Choices for how often a scheduled job runs, from hourly to once or manually.
 */
namespace VALSAFEN.Integration.Scheduler2
{
    public enum Frequency
    {
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Once,
        Manually
    }
}
