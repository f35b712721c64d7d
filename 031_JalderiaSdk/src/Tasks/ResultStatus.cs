/*
 * Task outcome codes. TaskResult converts its stored status by integer value, so these numbers
 * must stay aligned with that type.
 */
namespace Jalderia.Sdk.Tasks
{
    public enum ResultStatus
    {
        None = 0,
        Success = 1,
        Fail = 2,
        SuccessWithInfo = 3,
    }
}
