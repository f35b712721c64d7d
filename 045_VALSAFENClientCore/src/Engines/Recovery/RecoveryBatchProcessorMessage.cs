/*
 * Immutable notification describing one event from a recovery batch processor, published through
 * the session's Caliburn.Micro event aggregator. Each static method fills the fields that matter
 * for its MessageTypes kind, leaves the rest 0 or null, and publishes with PublishOnCurrentThread,
 * so handlers run on the caller's thread before the method returns. Subscribers tell kinds apart
 * by MessageType and batches apart by BatchProcessorId.
 */
using Caliburn.Micro;

namespace VALSAFEN.Client.Core.Engines.Recovery {
    public class RecoveryBatchProcessorMessage {
        public enum MessageTypes {
            ExtractProgress,
            FileProgress,
            FileStarted,
            FileError,
            FileSuccess,
            RestartCurrentFile,
            Operation,
            Error,
            Warning

        }

        /// <summary>
        /// Private, so instances come only from the static methods below, each of which fixes the
        /// message kind.
        /// </summary>
        private RecoveryBatchProcessorMessage( long batchProcessorId, long value, long total, string system, string filePath, string message, RecoveryBatchProcessorMessage.MessageTypes messageType ) {
            Value = value;
            Total = total;
            MessageType = messageType;
            Message = message;
            BatchProcessorId = batchProcessorId;
            System = system;
            FilePath = filePath;
        }

        /// <summary>
        /// Set only by the FileProgress and ExtractProgress kinds; 0 for all others.
        /// </summary>
        public long Value {
            get;
        }

        /// <summary>
        /// Paired with Value for the progress kinds; 0 otherwise.
        /// </summary>
        public long Total {
            get;
        }

        public RecoveryBatchProcessorMessage.MessageTypes MessageType {
            get;
        }

        /// <summary>
        /// Null for FileSuccess, which fills only FilePath.
        /// </summary>
        public string System {
            get;
        }

        /// <summary>
        /// For FileSuccess this is the final path of the recovered file; for other kinds it is the
        /// name passed by the caller.
        /// </summary>
        public string FilePath {
            get;
        }

        /// <summary>
        /// Taken from the processor's Id so messages from parallel batches can be told apart.
        /// </summary>
        public long BatchProcessorId {
            get;
        }

        /// <summary>
        /// Carries the error text, the warning text or the operation name depending on the kind;
        /// null for success, start, restart and progress messages.
        /// </summary>
        public string Message {
            get;
        }

        /// <summary>
        /// Builds a FileSuccess message with only the id and final path set.
        /// </summary>
        public static void OnFileSuccess( IRecoveryBatchProcessor batchProcessor, string finalFilePath, long size ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, null, finalFilePath, null, MessageTypes.FileSuccess );
            // The aggregator is reached through the processor's session and its recovery context.
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// The text is stored as given, so a caller passing null yields a null Message.
        /// </summary>
        public static void OnFileError( IRecoveryBatchProcessor batchProcessor, string system, string filePath, string message ) {
            var msg = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, message, MessageTypes.FileError );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( msg );
        }

        public static void OnFileStarted( IRecoveryBatchProcessor batchProcessor, string system, string filePath ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, null, MessageTypes.FileStarted );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// Carries the same fields as FileStarted and differs only in its kind.
        /// </summary>
        public static void OnRestartCurrentFile( IRecoveryBatchProcessor batchProcessor, string system, string filePath ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, null, MessageTypes.RestartCurrentFile );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// Value is stored as given and may exceed total; only the base class clamps its own
        /// InProgressSize.
        /// </summary>
        public static void OnFileProgress( IRecoveryBatchProcessor batchProcessor, long value, long total, string system, string filePath ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, value, total, system, filePath, null, MessageTypes.FileProgress );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// Same shape as OnFileProgress, marked as ExtractProgress so subscribers can tell the two
        /// phases apart.
        /// </summary>
        public static void OnExtractProgress( IRecoveryBatchProcessor batchProcessor, long value, long total, string system, string filePath ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, value, total, system, filePath, null, MessageTypes.ExtractProgress );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// The operation name goes into Message, with no progress values set.
        /// </summary>
        public static void OnOperation( IRecoveryBatchProcessor batchProcessor, string system, string filePath, string operation ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, operation, MessageTypes.Operation );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// Built with the same field layout as OnWarning; only the kind differs.
        /// </summary>
        public static void OnError( IRecoveryBatchProcessor batchProcessor, string system, string filePath, string errorMessage ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, errorMessage, MessageTypes.Error );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }

        /// <summary>
        /// Warning text goes into Message with the Warning kind.
        /// </summary>
        public static void OnWarning( IRecoveryBatchProcessor batchProcessor, string system, string filePath, string warningMessage ) {
            var message = new RecoveryBatchProcessorMessage( batchProcessor.Id, 0, 0, system, filePath, warningMessage, MessageTypes.Warning );
            batchProcessor.RecoverySession.RecoveryContext.EventAggregator.PublishOnCurrentThread( message );
        }
    }
}
