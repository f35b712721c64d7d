// Stands for Xceed Encryption Library (XceedEncryptionLib, a commercial COM library, not served): the
// members with which 066 CalnoNo's RecoveryProcessor decrypts downloaded files with the Rijndael key
// the server gives for the login. The stand-in decrypts AES (Rijndael, 128-bit block) in CBC mode with
// PKCS7 padding, the key taken from the SHA-256 of the passphrase and the IV from the first 16 bytes
// of the file. License only keeps the key; nothing here checks or makes one.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XceedEncryptionLib
{
    public enum EXEFileProcessing
    {
        pxEncryptOnly,
        pxDecryptOnly
    }

    public class XceedRijndaelEncryptionMethodClass
    {
        internal byte[] Key;

        public void SetSecretKeyFromPassPhrase(string passPhrase, int keySize)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase ?? string.Empty));
                Key = new byte[keySize / 8];
                Array.Copy(hash, Key, Key.Length);
            }
        }
    }

    public class XceedEncryptionClass
    {
        private string _licenseKey;

        public XceedRijndaelEncryptionMethodClass EncryptionMethod { get; set; }

        public void License(string licenseKey)
        {
            _licenseKey = licenseKey;
        }

        public void ProcessFile(string sourceFile, long offset, long count, EXEFileProcessing processing, bool endOfData,
            string destFile, bool appendToDest, ref object bytesProcessed)
        {
            if (processing != EXEFileProcessing.pxDecryptOnly)
                throw new NotSupportedException("Only decryption is called.");

            using (var input = File.OpenRead(sourceFile))
            using (var output = new FileStream(destFile, appendToDest ? FileMode.Append : FileMode.Create))
            using (var aes = Aes.Create())
            {
                byte[] iv = new byte[16];
                if (input.Read(iv, 0, iv.Length) != iv.Length)
                    throw new CryptographicException("The file is too short.");
                aes.Key = EncryptionMethod.Key;
                aes.IV = iv;
                using (var decrypt = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    decrypt.CopyTo(output);
            }
        }
    }
}
