/*
 * Runs a recovery on a background task and turns the processor's aggregator messages into log
 * entries and Progress/Completed events. Run builds a RecoveryProcessor that takes this runner as
 * its file-override resolver, encryption-key provider and undefined-path resolver. The task
 * subscribes the runner to the event aggregator only while RunRecovery executes. A Completed
 * message, or an exception escaping the task, stores FinalError and raises Completed with the last
 * progress seen. Progress events are throttled to one per 500 ms, except the final one. Cancel
 * depends on Run having created the processor.
 */
using System;
using VALSAFEN.Client.Core.Secure;
using System.Diagnostics;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier;
using Operations;
using VALSAFEN.Client.Core.Engines.Domain;
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
   public class RecoveryRunner : IOverrideFileResolver, IEncKeyProvider, IUndefinedOriginalPathResolver, Caliburn.Micro.IHandle<RecoveryProcessorMessage>, Caliburn.Micro.IHandle<RecoveryBatchProcessorMessage>, Caliburn.Micro.IHandle<IRecoveryProgress>
   {
      private readonly RecoveryContext _recoveryContext;
      private readonly Func<string> _getPassPhrase;
      private readonly Func<string, OverrideAction> _getOverrideAction;
      /// <summary>
      /// Throttle timer for progress events; it stays stopped until the first progress message
      /// arrives.
      /// </summary>
      private readonly Stopwatch _updatedSw = new Stopwatch();
      /// <summary>
      /// Starts as an empty RecoveryProgress, so Completed gets a non-null argument even if no
      /// progress was ever shown.
      /// </summary>
      private IRecoveryProgress _lastProgress = new RecoveryProgress();
      private RecoveryProcessor _recoveryProcessor;
      private Task _recoveryTask;
      /// <summary>
      /// While set, batch messages are dropped; RecoveryStarted clears it.
      /// </summary>
      private bool _isRecoveryCancelled;

      public event EventHandler<IRecoveryProgress> Progress;


      public event EventHandler<IRecoveryProgress> Completed;

      public string FinalError { get; private set; }

      public Caliburn.Micro.IEventAggregator EventAggregator { get { return _recoveryContext.EventAggregator; } }

      public RecoveryRunner(RecoveryContext recoveryContext, Func<string> getPassPhrase, Func<string, OverrideAction> getOverrideAction)
      {
         _recoveryContext = recoveryContext;
         _getPassPhrase = getPassPhrase;
         _getOverrideAction = getOverrideAction;
      }

      public void Run()
      {
         _recoveryProcessor = new RecoveryProcessor(
             _recoveryContext, this, this, this, new GlobalNotifier());

         // Operation.Current is read on the calling thread and reassigned inside the task, so the
         // worker runs with the caller's value.
         Operation parentOp = Operation.Current;
         _recoveryTask = Task.Factory.StartNew(() =>
         {
            Operation.Current = parentOp;
            try
            {
               // Subscribing inside the task, and unsubscribing in finally, limits message
               // handling to the span of RunRecovery, including when it throws.
               _recoveryProcessor.Context.EventAggregator.Subscribe(this);
               _recoveryProcessor.RunRecovery();
            }
            catch (Exception ex)
            {
               SysLog.Error(ex.Message);
               // A failure ends the run the same way a Completed message does: the exception text
               // becomes FinalError and Completed is raised.
               RecoveryCompleted(ex.Message);
            }
            finally
            {
               _recoveryProcessor.Context.EventAggregator.Unsubscribe(this);
            }
            _recoveryTask = null;
         });
      }

      /// <summary>
      /// Each conflicting file name is passed to the constructor callback, and its answer is
      /// returned unchanged.
      /// </summary>
      public OverrideAction ResolveFileAction(string fileName)
      {
         return _getOverrideAction(fileName);
      }

      /// <summary>
      /// With no subscribers the handler is null and nothing is raised.
      /// </summary>
      protected virtual void OnEvent(EventHandler<IRecoveryProgress> eventHandler, IRecoveryProgress e)
      {
         if(eventHandler != null)
         {
            eventHandler(this, e);
         }
      }

      #region IEncKeyProvider Members

      public Secure.IEncKey GetKey(Account account)
      {
         // Only UltrasafeMax accounts use a local key built from the caller's passphrase; a null,
         // empty or whitespace passphrase throws instead. All other accounts get a remote key for
         // the backup server.
         if(account.SecurityType == SecurityType.UltrasafeMax)
         {
            string passphrase = _getPassPhrase();
            if(string.IsNullOrWhiteSpace(passphrase))
            {
               throw new InvalidOperationException("Pass phrase can't be empty for UltrasafeMax account");
            }
            return new LocalEncKeyLocalized(new LocalEncKey(account.InfiniscaleServer, account.Login, ProtectString.Protect(passphrase)));
         }
         return new RemoteEncKey(account.BackupServer);
      }
      #endregion

      #region Progress tracking
      public void RecoveryStarted(long total, string finalDirectory)
      {
         _isRecoveryCancelled = false;
      }

      public void RecoveryCompleted(string errorMessage)
      {
         FinalError = errorMessage;
         OnEvent(Completed, _lastProgress);
      }

      #region Caliburn.Micro.IHandle<RecoveryProcessorMessage> Members

      public void Handle(RecoveryProcessorMessage message)
      {
         // Paused and Operation messages are accepted and ignored; an unknown message type throws
         // ArgumentOutOfRangeException.
         switch(message.MessageType)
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
               break;
            default:
               throw new ArgumentOutOfRangeException("message");
         }
      }

      #endregion

      #region Caliburn.Micro.IHandle<RecoveryBatchProcessorMessage> Members

      public void Handle(RecoveryBatchProcessorMessage message)
      {
         if(_isRecoveryCancelled)
         {
            return;
         }

         // Per-file progress types need no handling here, because counts arrive through the
         // IRecoveryProgress handler.
         switch(message.MessageType)
         {
            case RecoveryBatchProcessorMessage.MessageTypes.ExtractProgress:
            case RecoveryBatchProcessorMessage.MessageTypes.FileProgress:
            case RecoveryBatchProcessorMessage.MessageTypes.FileStarted:
            case RecoveryBatchProcessorMessage.MessageTypes.FileSuccess:
            case RecoveryBatchProcessorMessage.MessageTypes.RestartCurrentFile:
            case RecoveryBatchProcessorMessage.MessageTypes.Operation:
               break;
            case RecoveryBatchProcessorMessage.MessageTypes.Error:
               OnError(message.Message);
               break;
            case RecoveryBatchProcessorMessage.MessageTypes.Warning:
               OnWarning(message.Message);
               break;
            case RecoveryBatchProcessorMessage.MessageTypes.FileError:
               FileError(message.Message, message.FilePath);
               break;
            default:
               throw new ArgumentOutOfRangeException("message");
         }
      }

      #endregion

      #region Caliburn.Micro.IHandle<IRecoveryProgress> Members

      public void Handle(IRecoveryProgress message)
      {
         // Progress is passed on when the run is complete (Total == Completed + Failed), on the
         // first message, or when more than 500 ms have passed since the last one. For example,
         // messages at 0, 200 and 600 ms show only the 0 and 600 ms ones, unless the 200 ms one
         // closes the count.
         if(message.TotalCount == message.CompletedCount + message.FailedCount
            || !_updatedSw.IsRunning
            || _updatedSw.ElapsedMilliseconds > 500)
         {
            ShowProcessorProgress(message);
            _updatedSw.Restart();
         }
      }
      #endregion

      #endregion

      #region ProcessorListener
      public void FileError(string reason, string filePath)
      {
         SysLog.Error(filePath + " " + reason);
      }


      public void OnError(string errorMessage)
      {
         SysLog.Error(errorMessage);
      }
      public void OnWarning(string warningMessage)
      {
         SysLog.Warn(warningMessage);
      }

      private void ShowProcessorProgress(IRecoveryProgress message)
      {
         _lastProgress = message;
         OnEvent(Progress, _lastProgress);
      }
      #endregion

      /// <summary>
      /// Before Run, _recoveryProcessor is null, so calling Cancel first throws
      /// NullReferenceException.
      /// </summary>
      public void Cancel()
      {
         _recoveryProcessor.Stop();
      }

      /// <summary>
      /// This resolver returns SkipAll for every path, so files with an undefined original path are
      /// skipped.
      /// </summary>
      UndefinedOriginalPathRecords.UndefinedOriginalPathActionBase IUndefinedOriginalPathResolver.ResolveFileAction(string path)
      {
         return UndefinedOriginalPathRecords.UndefinedOriginalPathActions.SkipAll;
      }
   }
}
