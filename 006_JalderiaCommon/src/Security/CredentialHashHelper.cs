/*
 * Hashes a password together with a session id using SHA-512, and converts between strings and raw
 * bytes.
 */
using System;
using System.Security.Cryptography;

namespace Jalderia.Common.Security
{
    public class CredentialHashHelper
    {
        public static byte[] GetHash(Guid sessionId, string password)
        {
            // A null password is hashed as empty, so it gives the same hash as an empty password.
            return GetHash(sessionId.ToByteArray(), GetBytes(password ?? string.Empty));
        }

        public static byte[] GetHash(byte[] sessionId, byte[] password)
        {
            // The session bytes come first, then the password bytes. A 16-byte Guid and a 3-char
            // password give 22 input bytes and a 64-byte hash.
            var sessionPassword = new byte[sessionId.Length + password.Length];
            Buffer.BlockCopy(sessionId, 0, sessionPassword, 0, sessionId.Length);
            Buffer.BlockCopy(password, 0, sessionPassword, sessionId.Length, password.Length);

            SHA512 sha = new SHA512Managed();
            var hash = sha.ComputeHash(sessionPassword);

            return hash;
        }

        public static byte[] GetBytes(string str)
        {
            // Copies the UTF-16 code units as they lie in memory, two bytes per char. GetString
            // reverses this.
            var bytes = new byte[str.Length * 2];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            var chars = new char[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
    }
}
