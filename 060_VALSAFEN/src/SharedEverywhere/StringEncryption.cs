/*
 * Encrypts and decrypts strings with TripleDES in ECB mode with PKCS7 padding, carrying the
 * ciphertext as Base64. The key is the 16-byte MD5Algorithm digest of the UTF-8 passphrase, or of
 * PassPhrase when none is given, so both sides need the same passphrase. GetInt64HashCode folds a
 * SHA-256 digest into 64 bits.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VALSAFEN.SharedEverywhere
{
    public static class StringEncryption
    {
        private static readonly string PassPhrase = "{PASS-PHRASE-PLACEHOLDER}";

        // REF: https://stackoverflow.com/questions/4901007/write-encrypt-decrypt-method-in-c-sharp
        public static string Encrypt(this string value, string? passPhrase = null)
        {
            // Ensure passpharse
            if (string.IsNullOrEmpty(passPhrase))
            {
                passPhrase = PassPhrase;
            }

            // Should be compliant with Upgradeable Shared Cache service.
            var alg = new MD5Algorithm();
            var md5Bytes = alg.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
            using var tdes = new TripleDESCryptoServiceProvider();
            // A 16-byte key gives TripleDES its two-key form.
            tdes.Key = md5Bytes;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            using ICryptoTransform transform = tdes.CreateEncryptor();
            // A null value encrypts as zero bytes, which PKCS7 pads to one 8-byte block, giving a
            // 12-character Base64 string.
            var bytes = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
        }

        public static string Decrypt(this string value, string? passPhrase = null)
        {
            // Ensure passpharse
            if (string.IsNullOrEmpty(passPhrase))
            {
                passPhrase = PassPhrase;
            }

            // Ensure non-empty value
            if (string.IsNullOrEmpty(value))
            {
                // Null or empty input returns an empty string without running the cipher.
                return string.Empty;
            }

            // Should be compliant with Upgradeable Shared Cache service.
            var alg = new MD5Algorithm();
            var md5Bytes = alg.ComputeHash(Encoding.UTF8.GetBytes(passPhrase));
            using var tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = md5Bytes;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            using ICryptoTransform transform = tdes.CreateDecryptor();
            // Invalid Base64 throws FormatException. A wrong passphrase or altered bytes usually
            // fail at padding removal with CryptographicException.
            var bytes = Convert.FromBase64String(value);
            var pureBytes = transform.TransformFinalBlock(bytes, 0, bytes.Length);
            return Encoding.UTF8.GetString(pureBytes);
        }

        public static Int64 GetInt64HashCode(string strText)
        {
            Int64 hashCode = 0;
            // Null or empty text yields 0.
            if (!string.IsNullOrEmpty(strText))
            {
                // Hashes the UTF-16 little-endian bytes, so the same text gives the same value on
                // each run.
                Byte[] bytes = Encoding.Unicode.GetBytes(strText);

                SHA256 shaM = new SHA256CryptoServiceProvider();

                Byte[] result = shaM.ComputeHash(bytes);

                // XORs the 8-byte words at offsets 0, 8 and 24 of the 32-byte digest, read in the
                // machine's byte order.
                Int64 hashCodeStart = BitConverter.ToInt64(result, 0);
                Int64 hashCodeMedium = BitConverter.ToInt64(result, 8);
                Int64 hashCodeEnd = BitConverter.ToInt64(result, 24);
                hashCode = hashCodeStart ^ hashCodeMedium ^ hashCodeEnd;
            }
            return (hashCode);
        }
    }
}
