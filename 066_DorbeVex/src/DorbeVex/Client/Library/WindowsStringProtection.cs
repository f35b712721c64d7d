/*
 * Adapts a StringProtection built for one DataProtectionScope to the IStringProtection interface,
 * passing each Protect and Unprotect call, with its optional entropy, straight through to it.
 */
using System.Security.Cryptography;

using VALSAFEN.Client.Core.Secure;

namespace DorbeVex.Client.Library
{
    public class WindowsStringProtection : IStringProtection
    {
        /// <summary>
        /// Created once in the constructor, so every call on this instance uses the scope chosen at
        /// construction.
        /// </summary>
        private readonly StringProtection mStringProtection;

        public WindowsStringProtection(DataProtectionScope scope)
        {
            mStringProtection = new StringProtection(scope);
        }

        public string Protect(string text, string entropy = null)
        {
            return mStringProtection.Protect(text, entropy);
        }

        public string Unprotect(string cipher, string entropy = null)
        {
            return mStringProtection.Unprotect(cipher, entropy);
        }
    }
}
