using System;
using System.IO;

namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Provides ability for compressing and extracting operations.
    /// </summary>
    public interface IArchiver
    {
        /// <summary>
        /// Zip archiver progress event
        /// </summary>
        event Action<long, long> Progress;

        /// <summary>
        /// Compress file
        /// </summary>
        /// <param name="initialFile">Initial file path</param>
        /// <param name="finalFile">Final file path</param>
        void CompressFile(string initialFile, string finalFile);

        /// <summary>
        /// Extract file
        /// </summary>
        /// <param name="initialFile"></param>
        /// <param name="finalDirectory"></param>
        void ExtractFile(string initialFile, string finalDirectory);

        /// <summary>
        /// Extract stream to directory
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="finalDirectory"></param>
        /// <param name="size">If provided, receive progress events</param>
        void ExtractFromStream(Stream stream, string finalDirectory, long size = 0);
    }
}
