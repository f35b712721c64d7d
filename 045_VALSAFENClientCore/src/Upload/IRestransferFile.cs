using System;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Engines;

namespace VALSAFEN.Client.Core.Upload
{
    /// <summary>
    /// A server file that can be resumed. GetPosition tells where to continue uploading.
    /// </summary>
    public interface IRestransferFile
    {
        void Allocate(long allocateSize);

        Position GetPosition();

        /// <summary>
        /// Writes content at destinationOffset. isLast closes the file. The callback chooses
        /// whether to retry after an error.
        /// </summary>
        Position Upload(byte[] content, long destinationOffset, bool isLast, WebExecutor executor, Func<Exception, WebExecutor.ContinueActions> canContinueCallback=null);

        string ServerFilePath { get; }

        string ServerFileName { get; }
        string ServerDirectory { get; }
    }
}
