using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.AppServices
{
    internal class CryptoAlgorithmAes256 : ICryptoAlgorithm
    {
        private readonly Rijndael _target;

        public CryptoAlgorithmAes256(string key)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            
            var keyBytes = Encoding.Unicode.GetBytes(key);
            var keyLengthPostfixBytes = Enumerable.Reverse(Encoding.ASCII.GetBytes(key.Length.ToString(CultureInfo.InvariantCulture))).ToArray();

            var bytes = new byte[keyBytes.Length + keyLengthPostfixBytes.Length];
            Array.Copy(keyBytes, 0, bytes, 0, keyBytes.Length);
            Array.Copy(keyLengthPostfixBytes, 0, bytes, keyBytes.Length, keyLengthPostfixBytes.Length);

            byte[] keyData;
            using (var c = SHA256.Create())
                keyData = c.ComputeHash(bytes);

            _target = Rijndael.Create();
            _target.Mode = CipherMode.ECB;
            _target.Padding = PaddingMode.ISO10126;
            _target.KeySize = 256;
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
