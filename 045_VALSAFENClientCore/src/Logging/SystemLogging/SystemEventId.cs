/*
 * Event log IDs for run outcomes, numbered upward from StartId at 1.
 */
namespace VALSAFEN.Client.Core.Logging.SystemLogging
{
    public enum SystemEventId
    {
        StartId = 1,
        CancelId,
        FailId,
        CompletedWithErrorsId,
        SuccessId,
        NoInternetId
    }
}
