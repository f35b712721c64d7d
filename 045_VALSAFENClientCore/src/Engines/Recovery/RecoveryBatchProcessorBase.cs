/*
 * Abstract base for a processor that recovers one batch of data units within a recovery session.
 * It keeps the batch list, the completed, failed and in-progress counters and the current file's
 * state. It turns per-file callbacks into event-bus events and into RecoveryBatchProcessorMessage
 * notifications. Operation, start and progress notices go through one throttler set to 500 ms,
 * while errors and warnings are published directly. Subclasses supply Recover, Pause, Resume and
 * the override handling, and call these callbacks as files move through the restore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.ObraLio.Contracts;
using Logged = Operations.Logger.Logged;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace VALSAFEN.Client.Core.Engines.Recovery {
    public abstract class RecoveryBatchProcessorBase : Logged, IRecoveryBatchProcessor {
        public enum States {
            None,
            Recovery,
            Pause,
            Done
        }

        /// <summary>
        /// Shared by every instance and bumped with Interlocked in GetNextId, so ids stay distinct
        /// across threads; the first processor gets 1.
        /// </summary>
        private static long _idCounter;

        /// <summary>
        /// Started in the constructor and never stopped here, so Age is the time since this
        /// processor was created.
        /// </summary>
        private readonly Stopwatch _ageStopwatch = new Stopwatch();
        private RecoveryBatchProcessorBase.States _state;
        private readonly List<DataUnit> _batch = new List<DataUnit>();
        /// <summary>
        /// One throttler serves operation, file-started and file-progress notices together.
        /// </summary>
        private readonly ExecutionThrottler _notifyThrottler = new ExecutionThrottler(TimeSpan.FromMilliseconds(500));

        protected RecoveryBatchProcessorBase( IRecoverySession recoverySession ) {
            RecoverySession = Guard.AgainstNull( recoverySession, "recoverySession" );
            Id = GetNextId();
            FileNameResolver = new RecoveryFileNameResolver( this, recoverySession.UndefinedOriginalPathResolver );
            _ageStopwatch.Start();
        }

        public IRecoverySession RecoverySession { get; }

        public TimeSpan Age {
            get { return _ageStopwatch.Elapsed; }
        }

        private static long GetNextId() {
            return Interlocked.Increment( ref _idCounter );
        }

        public long Id { get; }

        public RecoveryFileNameResolver FileNameResolver { get; }

        /// <summary>
        /// The setter silently drops Done, so this property can never become Done; _state starts at
        /// None.
        /// </summary>
        public RecoveryBatchProcessorBase.States State {
            get { return _state; }
            set {
                if( value == States.Done ) return;
                _state = value;
            }
        }

        public bool IsPaused {
            get { return State == States.Pause; }
        }

        public IRecoveryContext RecoveryContext {
            get { return RecoverySession.RecoveryContext; }
        }

        /// <summary>
        /// AsReadOnly wraps the live list, so the returned view also shows items added later by
        /// AddToBatch.
        /// </summary>
        public IReadOnlyCollection<DataUnit> Batch {
            get { return _batch.AsReadOnly(); }
        }

        public virtual int TotalCount {
            get { return _batch.Count; }
        }

        /// <summary>
        /// Recomputed on every read by summing the batch; an empty batch gives 0.
        /// </summary>
        public virtual long TotalSize {
            get { return Batch.Sum( item => item.Size ); }
        }

        public long InProgressSize { get; set; }

        public long CompletedSize {
            get;
            protected set;
        }

        public int CompletedCount {
            get;
            protected set;
        }

        public long FailedSize {
            get;
            protected set;
        }

        public int FailedCount {
            get;
            protected set;
        }

        public bool IsFailed {
            get { return FailedCount > 0; }
        }

        public IOverrideFileResolver OverrideResolver {
            get { return RecoverySession.OverrideResolver; }
        }

        public IEncKey EncKey {
            get { return RecoverySession.EncKey; }
        }

        protected IEventBus EventBus {
            get { return RecoverySession.EventBus; }
        }

        public CancellationToken Cancellation {
            get { return RecoverySession.Cancellation; }
        }

        public ILocalBackupManager LocalBackupManager {
            get { return RecoverySession.LocalBackupManager; }
        }

        /// <summary>
        /// Each processor gets its own subfolder named by Id, e.g. Id 7 gives
        /// UncompressDirectory\7.
        /// </summary>
        public string UncompressDirectoryPath {
            get { return Path.Combine( RecoveryContext.UncompressDirectory, Id.ToString() ); }
        }

        public abstract bool ExecuteOverrideAction( Func<bool> overrideAction );
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Recover();

        public void AddToBatch( DataUnit dataUnit ) {
            _batch.Add( dataUnit );
        }

        public FileState FileState { get; private set; }

        /// <summary>
        /// Blocks the calling thread, polling every 300 ms while State is Pause, and reports
        /// cancellation only once the pause ends.
        /// </summary>
        public bool IsStop() {
            while( State == RecoveryBatchProcessorBase.States.Pause )
                System.Threading.Thread.Sleep( 300 );
            return Cancellation.IsCancellationRequested;
        }

        public void OnOperation( string operation, string system, string fileName ) {
            _notifyThrottler.Execute( () => RecoveryBatchProcessorMessage.OnOperation( this, system, fileName, operation ) );
        }

        public void OnError( string errorMessage, string system, string fileName ) {
            RecoveryBatchProcessorMessage.OnError( this, system, fileName, errorMessage );
        }

        public void OnWarning( string warningMessage, string system, string fileName ) {
            RecoveryBatchProcessorMessage.OnWarning( this, system, fileName, warningMessage );
        }

        /// <summary>
        /// InProgressSize is reset so the finished file's bytes count once, in CompletedSize, and
        /// not also as in progress.
        /// </summary>
        public void OnFileSuccess( string finalFilePath, long size, DateTime modifyDate, bool skipped ) {
            CompletedSize += size;
            InProgressSize = 0;
            CompletedCount++;

            EventBus.Event<FileRecovered>().Raise( new FileRecoveredArgs( finalFilePath, size, modifyDate, skipped ) );
        }

        /// <summary>
        /// Text in parentheses is removed with a lazy match, e.g. "Denied (code 5) now (x)" becomes
        /// "Denied  now ".
        /// </summary>
        public void OnFileError( Exception exception, string system, string fileName, long size ) {
            string message = exception.Message;
            if( !string.IsNullOrEmpty( message ) ) {
                if( message.Contains( "(" ) && message.Contains( ")" ) ) {
                    Regex expr = new Regex( @"\(.*?\)" );
                    message = expr.Replace( message, string.Empty );
                }
            }

            // An HTTP status error replaces any other text with a server message ending in the
            // status name and number, e.g. "NotFound (404)".
            BadHttpStatusCodeException statusCodeException = exception as BadHttpStatusCodeException;
            if( statusCodeException != null ) {
                message = $"{Resources.RecoveryProcessor_OnFileError_There_was_an_error_while_communicating_to_the_server_} {Resources.RecoveryProcessor_OnFileError_Server_response_} {statusCodeException.StatusCode} ({(int)statusCodeException.StatusCode})";
            }

            // Checked last so a cancelled restore reports cancellation over any other message;
            // this call may wait while the processor is paused.
            if( IsStop() ) {
                message = Resources.RecoveryProcessor_OnFileError_Restore_was_cancelled;
            }

            // The event path joins system and file name with a backslash, and it is raised before
            // the failure counters change.
            EventBus.Event<FileRecoveryFailed>().Raise( new FileRecoveryFailedArgs( "{0}\\{1}".F( system, fileName ), 0, message ) );
            FailedSize += size;
            FailedCount++;
            // ToStringOrEmpty guards the published text.
            RecoveryBatchProcessorMessage.OnFileError( this, system, fileName, message.ToStringOrEmpty() );
        }

        public void OnFileStarted( string system, string file, long size ) {
            // Reset before FileState is built so the new file starts with Progress 0.
            InProgressSize = 0;
            _notifyThrottler.Execute( () => RecoveryBatchProcessorMessage.OnFileStarted( this, system, file ) );

            // Names that fail IsValidPath are converted with the helper so that Path.Combine below
            // gets legal segments.
            string sys = PathUtils.IsValidPath( system ) ? system : PathUtils.GetLegalPathWithConvertingOfInvalidCharsToDigits( system );
            string path = PathUtils.IsValidPath( file ) ? file : PathUtils.GetLegalPathWithConvertingOfInvalidCharsToDigits( file );

            // Status records State as it was when the file started; later progress updates only
            // change Progress.
            FileState = new FileState {
                Name = Path.Combine( sys, path ),
                Progress = InProgressSize,
                Size = size,
                Status = State.ToString()
            };
        }

        public void OnFileProgress( long progress, long total, string system, string fileName ) {
            // Clamped to total, e.g. progress 150 of 100 stores 100; the throttled message still
            // carries the raw 150.
            InProgressSize = Math.Min( total, progress );
            _notifyThrottler.Execute( () => RecoveryBatchProcessorMessage.OnFileProgress( this, progress, total, system, fileName ) );
            // FileState is null until the first OnFileStarted, so progress arriving earlier only
            // updates InProgressSize.
            if( FileState != null ) {
                FileState.Progress = InProgressSize;
            }
        }
    }
}
