using System;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    /// <summary>
    /// The HashStream interface.
    /// </summary>
    public interface IHashStream : IDisposable
    {
        /// <summary>
        /// Get the final crc32.
        /// </summary>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        int GetFinalCrc32();

        /// <summary>
        /// Get the final crC32 c.
        /// </summary>
        /// <returns>
        /// The System.String.
        /// </returns>
        string GetFinalCrc32C();

        /// <summary>
        /// The validate transport hash.
        /// </summary>
        void ValidateTransportHash();
        
        /// <summary>
        /// A flush.
        /// </summary>
        void Flush();

        /// <summary>
        /// A close.
        /// </summary>
        void Close();
    }
}
