using System;
using System.Security.Cryptography;
using System.Text;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.AppServices
{
    internal class CryptoAlgorithmAes128 : ICryptoAlgorithm
    {
        private readonly Rijndael _target;

        public CryptoAlgorithmAes128(string key)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            // SHA-256: 256 bits = 32 bytes
            byte[] keyBytes;
            using (var c = SHA256.Create())
                keyBytes = c.ComputeHash(Encoding.ASCII.GetBytes(key));

            // 128 bits = 16 bytes
            var keyData =  new byte[16];
            Array.Copy(keyBytes, keyData, 16);

            _target = Rijndael.Create();
            _target.Mode = CipherMode.ECB;
            _target.Padding = PaddingMode.ISO10126;
            _target.KeySize = 128;
            _target.Key = keyData;
        }

        public void Dispose()
        {
            if (_target != null) _target.Dispose();
        }

        public ICryptoTransform CreateEncryptor()
        {
            return _target.CreateEncryptor();
        }

        public ICryptoTransform CreateDecryptor()
        {
            return _target.CreateDecryptor();
        }
    }
}
