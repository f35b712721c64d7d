namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Recovery Progress Subscriber
    /// </summary>
    public interface IRecoveryProgressSubscriber
    {
        #region events
        /// <summary>
        /// Notify Recovery Started
        /// </summary>
        /// <param name="total">Total</param>
        /// <param name="finalDirectory">Final Directory</param>
        void RecoveryStarted(long total, string finalDirectory);

        /// <summary>
        /// Notify recovery completed
        /// </summary>
        /// <param name="errorMessage">Error Message</param>
        void RecoveryCompleted(string errorMessage);

        /// <summary>
        /// Notify File Operation
        /// </summary>
        /// <param name="fileOperation">File Operation</param>
        void Operation(string fileOperation);

        /// <summary>
        /// Notify File Started
        /// </summary>
        /// <param name="filePath">File Path</param>
        void FileStarted(string filePath);

        /// <summary>
        /// Notify File Progress
        /// </summary>
        /// <param name="fileValue">File Value</param>
        /// <param name="fileTotal">File Total</param>
        void FileProgress(long fileValue, long fileTotal);

        /// <summary>
        /// Notify extraction progress
        /// </summary>
        /// <param name="value">Progress</param>
        /// <param name="total">Known total</param>
        void ExtractProgress(long value, long total);

        /// <summary>
        /// Notify File Error
        /// </summary>
        /// <param name="reason">Reason</param>
        void FileError(string reason);

        /// <summary>
        /// Notify Restart Current File
        /// </summary>
        void RestartCurrentFile();

        /// <summary>
        /// Notify error message
        /// </summary>
        /// <param name="errorMessage">Error Message</param>
        void OnError(string errorMessage);

        /// <summary>
        /// Notify warning message
        /// </summary>
        /// <param name="warningMessage">Warning Message</param>
        void OnWarning(string warningMessage);
        #endregion
    }
}
