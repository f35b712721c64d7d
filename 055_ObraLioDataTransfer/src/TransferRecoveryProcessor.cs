/*
 * A recovery processor that never stops or pauses and throws away every operation, progress, error
 * and warning callback. It only holds the context it was given, and it has no session behind it.
 */
using VALSAFEN.Client.Core.Engines.Recovery;

namespace ObraLio.DataTransfer
{
    class TransferRecoveryProcessor : IRecoveryProcessor
    {
        public TransferRecoveryProcessor(IRecoveryContext context)
        {
            Context = context;
        }

        public bool IsStop()
        {
            // Always false, so no check can end the recovery early.
            return false;
        }

        /// <summary>
        /// Operation messages are dropped; TransferManager reports progress through its own event
        /// instead.
        /// </summary>
        public void OnOperation(string operation, string system = null, string fileName = null)
        {
            
        }

        public IRecoveryContext Context { get; private set; }

        /// <summary>
        /// No restore session stands behind the single-file lookup.
        /// </summary>
        public IRecoverySession RecoverySession
        {
            get
            {
                return null;
            }
        }

        public bool IsPaused
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Errors are dropped here, so a failure shows up only as an exception thrown by the
        /// caller's own code.
        /// </summary>
        public void OnError(string errorMessage, string system = null, string fileName = null)
        {
        }

        public void OnFileStarted(string system, string file, long size)
        {
        }

        public void OnFileSuccess(string finalFilePath, long size, System.DateTime modifyDate, bool skipped)
        {
        }

        public void OnFileProgress(long progress, long total, string system, string fileName = null)
        {
        }

        public void OnFileError(System.Exception exception, string system, string fileName, long size)
        {
        }

        public void OnWarning(string warningMessage, string system, string fileName)
        {
        }
    }
}
