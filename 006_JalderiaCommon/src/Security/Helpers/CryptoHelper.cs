using System.Runtime.Remoting.Channels;
using System.Security.Cryptography;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Crypto and transport-header helpers of the secure remoting channel.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// A new symmetric provider of the named algorithm ("AES"), with a fresh random key and IV.
        /// </summary>
        public static SymmetricAlgorithm GetNewSymmetricProvider(string algorithm)
        {
            SymmetricAlgorithm provider = SymmetricAlgorithm.Create(algorithm);
            provider.GenerateKey();
            provider.GenerateIV();
            return provider;
        }

        /// <summary>
        /// Sets a transport header.
        /// </summary>
        public static void SetValue(this ITransportHeaders headers, string name, object value)
        {
            headers[name] = value;
        }
    }
}
