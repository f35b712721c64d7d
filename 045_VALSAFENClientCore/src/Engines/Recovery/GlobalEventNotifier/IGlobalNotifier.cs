/*
 * Raises application-wide notifications when the home page loads and when recovery starts or
 * finishes.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier
{
    public interface IGlobalNotifier
    {
        void FireHomePageLoadedEvent();
        void FireRecoveryStarted();
        void FireRecoveryFinished();
    }
}
