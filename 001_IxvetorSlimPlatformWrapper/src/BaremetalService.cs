using System;
using System.ServiceModel;
using System.Threading;
using Ixvetor.SlimPlatform.Wrapper.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface;

namespace Ixvetor.SlimPlatform.Wrapper
{
    /// <summary>
    /// One service instance per client session: it runs the session's engine and sends the engine's
    /// events to the callback channel the client subscribed.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public abstract class BaremetalServiceCommon : IBaremetalServiceCommon, IDisposable
    {
        private IBaremetalServiceCallback _callback;
        private CancellationTokenSource _cancel;

        public SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request)
        {
            _callback = OperationContext.Current.GetCallbackChannel<IBaremetalServiceCallback>();
            return new SubscribeCallbackResponse();
        }

        public void Stop()
        {
            _cancel?.Cancel();
        }

        protected void Start(CommonEngine engine)
        {
            var callback = _callback;
            _cancel = new CancellationTokenSource();
            engine.Started += (o, e) => callback?.JobStarted(e);
            engine.Progress += (o, e) => callback?.JobProgress(e);
            engine.Message += (o, e) => callback?.JobEvents(e);
            engine.Error += (o, e) => callback?.JobError(e);
            engine.Complete += (o, e) => callback?.JobCompleted(e);
            engine.ExecuteAsync(_cancel.Token).ContinueWith(t => engine.Dispose());
        }

        public void Dispose()
        {
            _cancel?.Cancel();
        }
    }

    public class BaremetalServiceBackup : BaremetalServiceCommon, IBaremetalServiceBackup
    {
        public void StartBackup(JalleroCommandBackup jalleroCommandBackup)
        {
            Start(new BackupEngine(jalleroCommandBackup));
        }
    }

    public class BaremetalServiceRestore : BaremetalServiceCommon, IBaremetalServiceRestore
    {
        public void StartRestore(JalleroCommandRestore jalleroCommandRestore)
        {
            Start(new RestoreEngine(jalleroCommandRestore));
        }
    }
}
