/*
 * Disposable contract for an upload size limit that takes success and failure reports and converts
 * the limit to a buffer count.
 */
using System;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators
{
    public interface IUploadSizeLimitCalculator : IDisposable
    {
        long UploadSizeLimit { get; }

        void Failed(long size);

        void Succeeded(long size);

        int GetUploadSizeLimitInBuffers(int bufferSize);
    }
}
