/*
 * Wraps another IEncKey and forwards each member call to it, so callers get the wrapped key's
 * results unchanged. The one difference is that a FIPSNotSupportedException raised by the wrapped
 * key is rethrown as a new one carrying a localized resource message. Other exceptions pass
 * through untouched.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    /// <summary>
    /// This decorator makes the fips exception localization friendly
    /// </summary>
    public class LocalEncKeyLocalized : IEncKey
    {
        /// <summary>
        /// The 'real' implementation
        /// </summary>
        private readonly IEncKey parent;

        public LocalEncKeyLocalized(IEncKey parent)
        {
            this.parent = parent;
        }

        public string GetSecretHash()
        {
            return Invoke(p => p.GetSecretHash());
        }

        public SecureString GetSecret(WebExecutor executor)
        {
            return Invoke(p => p.GetSecret(executor));
        }

        public ICryptoTransform GetEncryptor(WebExecutor executor)
        {
            return Invoke(p => p.GetEncryptor(executor));
        }

        public ICryptoTransform GetDecryptor(WebExecutor executor)
        {
            return Invoke(p => p.GetDecryptor(executor));
        }

        /// <summary>
        /// All four members route through here, so the exception translation is defined in one
        /// place; func is applied to the stored parent key.
        /// </summary>
        private TResult Invoke<TResult>(Func<IEncKey, TResult> func)
        {
            try
            {
                return func(parent);
            }
            catch (FIPSNotSupportedException ex)
            {
                // The caught exception becomes the inner exception, keeping its details and stack
                // trace while the outer message comes from the resource text.
                throw new FIPSNotSupportedException(Resources.LocalEncKey_MakeSecret_UltrasafeMax_accounts_are_not_supported_on_FIPS, ex);
            }
        }
    }
}
