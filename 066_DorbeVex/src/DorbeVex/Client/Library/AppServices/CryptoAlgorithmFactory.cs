using System.Security.Cryptography;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.AppServices
{
    /// <summary>
    /// Crypto algorithm factory.
    /// </summary>
    public class CryptoAlgorithmFactory : ICryptoAlgorithmFactory
    {
        public CryptoAlgorithmFactory() { }

        /// <summary>
        /// Creates new Aes128 encryption algorithm.
        /// </summary>
        /// <returns>Crypto algorithm object.</returns>
        public ICryptoAlgorithm NewAes128(string key)
        {
            return new CryptoAlgorithmAes128(key);
        }

        /// <summary>
        /// Creates new Aes256 encryption algorithm.
        /// </summary>
        /// <returns>Aes256 encryption algorithm.</returns>
        public ICryptoAlgorithm NewAes256(string key)
        {
            return new CryptoAlgorithmAes256(key);
        }
    }
}
