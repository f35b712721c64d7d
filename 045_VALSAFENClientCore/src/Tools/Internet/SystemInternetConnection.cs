/*
 * Follows Windows network availability through the static NetworkStatus.AvailabilityChanged event
 * and reports each change on the event bus as a notification and a connection up or lost event. A
 * static manual-reset gate is shared by all instances: the handler opens it when the network
 * returns and closes it when it is lost, and Establish blocks on it. IsEstablished reads
 * NetworkStatus directly rather than the gate.
 */
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using System;
using System.Threading;

namespace VALSAFEN.Client.Core.Tools.Internet
{
    #region Types Declarations

    /// <summary>
    /// Carries the network availability state after a change.
    /// </summary>
    public class NetworkStatusChangedArgs : EventArgs
    {
        public NetworkStatusChangedArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        public bool IsAvailable { get; }
    }

    #endregion

    /// <summary>
    /// Implementation of abstraction for internet connection detection using Windows network status.
    /// </summary>
    public sealed class SystemInternetConnection : IConnection
    {
        private readonly IEventBus eventBus;
        /// <summary>
        /// Starts signaled, so a first Establish call while offline returns at once and only closes
        /// the gate for later callers.
        /// </summary>
        private static readonly ManualResetEvent up = new ManualResetEvent(true);

        public SystemInternetConnection(IEventBus eventBus)
        {
            this.eventBus = eventBus;
            // Each instance adds its own handler, and every handler drives the same static gate.
            NetworkStatus.AvailabilityChanged += AvailabilityChangedHandler;
        }

        void AvailabilityChangedHandler(object sender, NetworkStatusChangedArgs e)
        {
            // Sets the app culture on the handler's thread so the localized Resources messages
            // come out in the application's language.
            LocalizationManager.SetAppCultureToCurrentThread();
            if (e.IsAvailable)
            {
                up.Set();
                // A null bus is allowed; the gate is still updated.
                if (eventBus != null)
                {
                    eventBus.Event<Info>().Raise(Resources.InternetConnectionEstablished);
                    eventBus.Event<Events.InternetConnectionUp>().Raise();
                }
            }
            else
            {
                up.Reset();
                if (eventBus != null)
                {
                    eventBus.Event<Warn>().Raise(Resources.InternetConnectionLost);
                    eventBus.Event<Events.InternetConnectionLost>().Raise();
                }
            }
        }

        public bool IsEstablished() => NetworkStatus.IsAvailable;

        public void Establish(CancellationToken cancellation)
        {            
            // Cancellation releases a waiting caller instead of blocking for good, without opening
            // the shared gate.
            WaitHandle.WaitAny(new WaitHandle[] { up, cancellation.WaitHandle });
            // Close the gate while offline so later callers still wait.
            if (!NetworkStatus.IsAvailable)
                up.Reset();
            // Throws OperationCanceledException whenever cancellation was requested, even if the
            // gate was also open.
            cancellation.ThrowIfCancellationRequested();
        }
    }
}
