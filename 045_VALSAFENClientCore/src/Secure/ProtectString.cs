/*
 * Routes string protection and unprotection through one process-wide IStringProtection. It starts
 * as a built-in implementation that appends a fixed suffix and can be replaced through Setup,
 * which rejects null.
 */
using System;

namespace VALSAFEN.Client.Core.Secure
{
    public static class ProtectString
    {
        private static IStringProtection _protection = new DebugAndTestsOnlyStringProtection();

        public static void Setup(IStringProtection stringProtection)
        {
            _protection = stringProtection.AgainstNull("stringProtection");
        }

        public static string Protect(string text)
        {
            return _protection.Protect(text);
        }

        public static string Unprotect(string cipher)
        {
            return _protection.Unprotect(cipher);
        }
    }

    internal class DebugAndTestsOnlyStringProtection : IStringProtection
    {
        private const string EncryptString = "encrypted";

        public string Protect(string text, string entropy = null)
        {
            return text + EncryptString;
        }

        /// <summary>
        /// Null, empty or whitespace input returns null. Otherwise the suffix length is cut from
        /// the end, so "keyencrypted" becomes "key".
        /// </summary>
        public string Unprotect(string cipher, string entropy = null)
        {
            if (string.IsNullOrWhiteSpace(cipher))
            {
                return null;
            }
            return cipher.Substring(0, cipher.Length - EncryptString.Length);
        }
    }
}
