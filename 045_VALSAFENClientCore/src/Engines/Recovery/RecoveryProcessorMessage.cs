/*
 * Defines the messages a recovery run publishes on its context's Caliburn.Micro event aggregator.
 * The constructor is private, so each message comes from a static factory that fixes its type and
 * fills only the fields that type uses. PublishOnCurrentThread runs subscribers on the calling
 * thread, so handlers run on whatever thread the recovery step is on.
 */
using Caliburn.Micro;
using VALSAFEN.Client.Core.Messages;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryProcessorMessage
        {
            private RecoveryProcessorMessage(string message, long total, string target, string system, string fileName, MessageTypes messageType)
            {
                Message = message;
                MessageType = messageType;
                Total = total;
                Target = target;
                System = system;
                FileName = fileName;
            }

            public MessageTypes MessageType { get; }

            public string Message { get; }

            public string Target { get; }

            /// <summary>
            /// Nonzero only on Started messages, where it holds the context's total size. All other
            /// factories pass 0.
            /// </summary>
            public long Total { get; }

            public string System { get; }

            public string FileName { get; }

            public static void OnRecoveryStarted(RecoveryProcessor recoveryProcessor, long totalSize, string target)
            {
                // Target carries the recovery directory. System and file are left null.
                recoveryProcessor.Context.EventAggregator.PublishOnCurrentThread(new RecoveryProcessorMessage(null, totalSize, target, null, null, MessageTypes.Started));
            }

            public static void OnRecoveryCompleted(RecoveryProcessor recoveryProcessor, string errorMessage)
            {
                // A null errorMessage means success or a cancelled run. Any text means the run
                // failed.
                recoveryProcessor.Context.EventAggregator.PublishOnCurrentThread(new RecoveryProcessorMessage(errorMessage, 0L, null, null, null, MessageTypes.Completed));
            }

            public static void OnError(RecoveryProcessor recoveryProcessor, string errorMessage, string system, string file)
            {
                // System and file name the item the error or operation concerns, and either may be
                // null.
                recoveryProcessor.Context.EventAggregator.PublishOnCurrentThread(new RecoveryProcessorMessage(errorMessage, 0L, null, system, file, MessageTypes.Error));
            }

            public static void OnWarning(RecoveryProcessor recoveryProcessor, string message)
            {
                recoveryProcessor.Context.EventAggregator.PublishOnCurrentThread(new RecoveryProcessorMessage(message, 0L, null, null, null, MessageTypes.Warning));
            }

            public static void OnOperation(RecoveryProcessor recoveryProcessor, string message, string system, string file)
            {
                recoveryProcessor.Context.EventAggregator.PublishOnCurrentThread(new RecoveryProcessorMessage(message, 0L, null, system, file, MessageTypes.Operation));
            }

            public enum MessageTypes
            {
                Started,
                Completed,
                Paused,
                Operation,
                Warning,
                Error,
            }
        }
}
