/*
 * Raises application-wide notifications for the home page loading and for recovery starting and
 * finishing.
 */
namespace DorbeVex.Client.Library.Core.GlobalEventNotifier
{
    public interface IGlobalNotifier
    {
        void FireHomePageLoadedEvent();
        void FireRecoveryStarted();
        void FireRecoveryFinished();
    }
}
