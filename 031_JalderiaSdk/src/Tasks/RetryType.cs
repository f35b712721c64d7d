/*
 * Retry modes with explicit values: None is 0, Start is 1, Delay is 4 and Autonomous is 8.
 */
namespace Jalderia.Sdk.Tasks
{
    public enum RetryType
    {
        None = 0,
        Start = 1,
        Delay = 4,
        Autonomous = 8,
    }
}
