using System;
using DorbeVex.Client.Library.Core.Backup.Statistics;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Represents error handler for file system scanner
    /// </summary>
    public interface IFileErrorHandler
    {
        /// <summary>
        /// Raises this event when current instance of the error handler can not handle the error to let user do it
        /// </summary>
        event EventHandler<FileErrorArgs> UnhandledFileError;

        /// <summary>
        /// A file or folder is failed
        /// </summary>
        void OnFailed(string path, Exception e);
    }
}
