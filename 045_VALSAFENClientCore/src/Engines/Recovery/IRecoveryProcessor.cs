using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Unlike BatchRecoveryContext, there is one processor per each  file restored/archived.  It provides 
    /// logic for archiving + logging + msg generation. 
    /// </summary>
    public interface IRecoveryProcessor
    {
        /// <summary>
        /// True once the session is canceled; processors check it between steps.
        /// </summary>
        bool IsStop();

        /// <summary>
        /// Returns is processor paused.
        /// </summary>
        /// <returns></returns>
        bool IsPaused { get; }
        
        IRecoverySession RecoverySession { get; }

        void OnOperation(string operation, string system = null, string fileName = null);
        void OnError(string errorMessage, string system = null, string fileName = null);
        void OnFileStarted(string system, string file, long size);
        /// <summary>
        /// skipped is true when the file was not written, for example after a Skip choice.
        /// </summary>
        void OnFileSuccess(string finalFilePath, long size, System.DateTime modifyDate, bool skipped);
        /// <summary>
        /// progress and total are bytes of the current file.
        /// </summary>
        void OnFileProgress(long progress, long total, string system, string fileName = null);
        void OnFileError(System.Exception exception, string system, string fileName, long size);
        void OnWarning(string warningMessage, string system, string fileName);
    }
}
