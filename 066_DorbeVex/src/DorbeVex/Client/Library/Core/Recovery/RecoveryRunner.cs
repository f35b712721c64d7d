/*
 * Drives one recovery run on a background task and turns the recovery processor's messages into
 * two events for a caller. Run builds a RecoveryProcessor that is given this runner for three of
 * its constructor arguments. It then subscribes the runner to the context's event aggregator, so
 * the Handle overloads receive started, completed, warning, error and progress messages while
 * RunRecovery executes. Warnings and errors are only logged. Progress reaches the Progress event
 * at most once per 500 ms, except for the final count. Completed carries the last forwarded
 * progress, and FinalError holds the message that came with it.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Caliburn.Micro;
using Operations;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library.Core.GlobalEventNotifier;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.UndefinedOriginalPathRecords;
using VALSAFEN.Client.Core.AccountManagement.User;
using IEncKey = VALSAFEN.Client.Core.Secure.IEncKey;
using SysLog = System.SysLog;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Recovery runner implementation. 
    /// </summary>
    public class RecoveryRunner : IHandle<RecoveryProcessorMessage>, IHandle<RecoveryBatchProcessorMessage>, IHandle<IRecoveryProgress>, IOverrideFileResolver, IUndefinedOriginalPathResolver, IEncKeyProvider
    {
        private readonly RecoveryContext _recoveryContext;
        /// <summary>
        /// Invoked on every GetKey call for a user-secured account, not once at construction, so
        /// the caller is asked each time a key is built.
        /// </summary>
        private readonly Func<string> _getPassPhrase;
        /// <summary>
        /// ResolveFileAction returns this delegate's result unchanged for each file name the
        /// processor asks about.
        /// </summary>
        private readonly Func<string, OverrideAction> _getOverrideAction;

        public event EventHandler<IRecoveryProgress> Progress;
        /// <summary>
        /// Raised either by a Completed processor message or by the catch block in Run when
        /// RunRecovery throws, with this runner as sender.
        /// </summary>
        public event EventHandler<IRecoveryProgress> Completed;

        private string _finalError;
        private RecoveryProcessor _recoveryProcessor;
        private Task _recoveryProcessorTask;
        /// <summary>
        /// While true, every batch message is dropped before its type is examined; RecoveryStarted
        /// clears it.
        /// </summary>
        private bool _removeFileProgress;

        /// <summary>
        /// Measures time since the last forwarded progress report; it is not running until the
        /// first report is forwarded, so that first report always passes the throttle.
        /// </summary>
        private readonly Stopwatch _progressBuffer = new Stopwatch();

        /// <summary>
        /// Starts as a fresh RecoveryProgress so Completed has an argument even when no progress
        /// report was ever forwarded.
        /// </summary>
        private IRecoveryProgress _recoveryProgress = new RecoveryProgress();

        /// <summary>
        /// Final error. If this is null or empty, recovery operation was successful; otherwise, it was failure.
        /// </summary>
        public string FinalError => _finalError;

        private void SetFinalError(string finalError)
        {
            _finalError = finalError;
        }

        public IEventAggregator EventAggregator => _recoveryContext.EventAggregator;

        public RecoveryRunner(RecoveryContext recoveryContext, Func<string> getPassPhrase, Func<string, OverrideAction> getOverrideAction)
        {
            _recoveryContext = recoveryContext;
            _getPassPhrase = getPassPhrase;
            _getOverrideAction = getOverrideAction;
        }

        /// <summary>
        /// Runs recovery instance.
        /// </summary>
        public void Run()
        {
            // The processor is created here, so Cancel depends on Run having been called first;
            // before that the field is null.
            _recoveryProcessor = new RecoveryProcessor(_recoveryContext, this, this, this, new GlobalNotifier());

            // The ambient operation is captured on the caller's thread and reassigned inside the
            // task, so code under RunRecovery sees the same operation as the caller of Run.
            var operation = Operation.Current;

            _recoveryProcessorTask = Task.Factory.StartNew(() =>
            {
                Operation.Current = operation;
                try
                {
                    // Subscribing before RunRecovery lets the Handle overloads receive this run's
                    // messages; the finally block unsubscribes so the finished runner no longer
                    // receives aggregator messages.
                    _recoveryProcessor.Context.EventAggregator.Subscribe(this);
                    _recoveryProcessor.RunRecovery();
                }
                catch (Exception ex)
                {
                    SysLog.Error(ex.Message);
                    // An exception ends the run through the same path as a Completed message, so
                    // FinalError becomes the exception text and listeners still get Completed.
                    RecoveryCompleted(ex.Message);
                }
                finally
                {
                    _recoveryProcessor.Context.EventAggregator.Unsubscribe(this);
                }
                // This is reached when RunRecovery returns normally or after its exception has been
                // reported through Completed.
                _recoveryProcessorTask = null;
            });
        }

        /// <inheritdoc />
        public OverrideAction ResolveFileAction(string fileName)
        {
            return _getOverrideAction(fileName);
        }

        /// <summary>
        /// Calls registered event handlers with source and event arguments <paramref name="e"/> passed.
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnEvent(EventHandler<IRecoveryProgress> eventHandler, IRecoveryProgress e)
        {
            eventHandler?.Invoke(this, e);
        }

        /// <inheritdoc />
        public IEncKey GetKey(Account account)
        {
            // A user-secured account gets a local key built from a passphrase requested at this
            // moment; any other security type gets a remote key for the account's backup server. A
            // null, empty or whitespace passphrase throws to the caller of GetKey.
            if (account.SecurityType == SecurityType.User)
            {
                var passPhrase = _getPassPhrase();
                if (string.IsNullOrWhiteSpace(passPhrase))
                    throw new InvalidOperationException("Passphrase cannot be empty");
                var localEncKey = new LocalEncKey(account.InfiniscaleServer, account.Login, ProtectString.Protect(passPhrase));
                return new LocalEncKeyLocalized(localEncKey);
            }
            return new RemoteEncKey(account.BackupServer);
        }

        public void RecoveryStarted(long total, string finalDirectory)
        {
            // Only resets the skip flag so this run's batch messages are handled; the total and
            // directory are not used.
            _removeFileProgress = false;
        }

        public void RecoveryCompleted(string errorMessage)
        {
            // The error is stored before the event is raised, so a Completed handler that reads
            // FinalError sees this run's result.
            SetFinalError(errorMessage);
            OnEvent(Completed, _recoveryProgress);
        }

        #region IHandler<IProcessorMessage>

        // we get called when restorer has a progress report
        public void Handle(RecoveryProcessorMessage message)
        {
            // Paused and Operation messages are accepted and ignored; any other unlisted type
            // throws ArgumentOutOfRangeException out of Handle.
            switch (message.MessageType)
            {
                case RecoveryProcessorMessage.MessageTypes.Started:
                    RecoveryStarted(message.Total, message.Target);
                    break;
                case RecoveryProcessorMessage.MessageTypes.Completed:
                    RecoveryCompleted(message.Message);
                    break;
                case RecoveryProcessorMessage.MessageTypes.Warning:
                    OnWarning(message.Message);
                    break;
                case RecoveryProcessorMessage.MessageTypes.Error:
                    OnError(message.Message);
                    break;
                case RecoveryProcessorMessage.MessageTypes.Paused:
                case RecoveryProcessorMessage.MessageTypes.Operation:
                    // out of scope
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(message.MessageType));
            }
        }

        public void Handle(RecoveryBatchProcessorMessage message)
        {
            if (_removeFileProgress)
            {
                // skip progress if file finished
                return;
            }
            // Only errors, warnings and file errors are acted on, each by logging; per-file
            // progress kinds fall through with no effect, while counts are forwarded by
            // Handle(IRecoveryProgress).
            switch (message.MessageType)
            {
                case RecoveryBatchProcessorMessage.MessageTypes.Error:
                    OnError(message.Message);
                    break;
                case RecoveryBatchProcessorMessage.MessageTypes.Warning:
                    OnWarning(message.Message);
                    break;
                case RecoveryBatchProcessorMessage.MessageTypes.FileError:
                    FileError(message.Message, message.FilePath);
                    break;
                case RecoveryBatchProcessorMessage.MessageTypes.ExtractProgress:
                case RecoveryBatchProcessorMessage.MessageTypes.FileProgress:
                case RecoveryBatchProcessorMessage.MessageTypes.FileStarted:
                case RecoveryBatchProcessorMessage.MessageTypes.FileSuccess:
                case RecoveryBatchProcessorMessage.MessageTypes.RestartCurrentFile:
                case RecoveryBatchProcessorMessage.MessageTypes.Operation:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(message.MessageType));
            }
        }

        /// <summary>
        /// Example: TotalCount 10, CompletedCount 7, FailedCount 3 makes isLast true, so the report
        /// is forwarded even 100 ms after the previous one; with 7 and 2 at 300 ms it is dropped
        /// and not kept, so Completed may carry older progress unless the final count was
        /// forwarded.
        /// </summary>
        public void Handle(IRecoveryProgress message)
        {
            // always report if last
            var isLast = message.TotalCount == (message.CompletedCount + message.FailedCount);
            // report not more often than 500ms
            if (isLast || !_progressBuffer.IsRunning || _progressBuffer.ElapsedMilliseconds > 500)
            {
                RecoveryProgressReport(message);
                // Restart zeroes and starts the stopwatch, so the 500 ms window counts from this
                // forwarded report.
                _progressBuffer.Restart();
            }
        }

        public void FileError(string reason, string filePath)
        {
            // The path comes before the reason in the logged line, e.g. "a.txt denied".
            var s = $"{filePath} {reason}";
            SysLog.Error(s);
        }

        public void OnError(string errorMessage)
        {
            SysLog.Error(errorMessage);
        }

        public void OnWarning(string warningMessage)
        {
            SysLog.Warn(warningMessage);
        }

        #endregion

        private void RecoveryProgressReport(IRecoveryProgress recoveryProgress)
        {
            // Kept so a later Completed event carries the most recent forwarded progress.
            _recoveryProgress = recoveryProgress;
            OnEvent(Progress, _recoveryProgress);
        }

        public void Cancel()
        {
            _recoveryProcessor.Stop();
        }

        /// <inheritdoc />
        UndefinedOriginalPathActionBase IUndefinedOriginalPathResolver.ResolveFileAction(string fileName)
        {
            // never should be called since we have original server local path in _recoveryContext (perhaps edited during recovery)
            return UndefinedOriginalPathActions.SkipAll;
        }
    }
}
