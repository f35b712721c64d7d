/*
 * Key contract that wraps an output or input stream in an encrypting or decrypting stream, given a
 * web executor.
 */
using VALSAFEN.Client.Core.Helpers;
using System.IO;

namespace VALSAFEN.Client.Core.Secure
{
    public interface IStreamingEncKey
    {
        Stream OpenEncryptingStream(Stream output, WebExecutor executor);
        Stream OpenDecryptingStream(Stream input, WebExecutor executor);
    }
}
