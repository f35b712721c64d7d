using System.IO;
using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Secure
{
    /// <summary>
    /// Use with caution! Algorythm returned by NewHashAlgorithm is not thread-safe.
    /// </summary>
    public interface IHashCalculator
    {
        /// <summary>
        /// Reads the stream to its end.
        /// </summary>
        byte[] ComputeHash(Stream stream);
        /// <summary>
        /// Each caller should get its own algorithm instance, since it is not thread-safe.
        /// </summary>
        HashAlgorithm NewHashAlgorithm();
    }
}
