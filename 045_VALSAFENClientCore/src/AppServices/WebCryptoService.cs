/*
 * Encrypts and decrypts strings by calling the remote user service. Each call opens a connection
 * from the injected web binding and disposes it right after. Null or empty input returns an empty
 * string without any call. A reply is checked before it is returned: an encryption result must be
 * digit groups joined by colons, and a decryption reply of "error" in any letter case means
 * failure. Both failures throw CryptoException.
 */
using System;
using VALSAFEN.Client.Core.Web;
using System.Text.RegularExpressions;
using VALSAFEN.Contracts.Pelnotia.UMS.UserService;

namespace VALSAFEN.Client.Core.AppServices
{
    public class WebCryptoService
    {
        private readonly IWebBinding webBinding;

        public WebCryptoService(IWebBinding webBinding)
        {
            // Checked here so that a missing binding fails at construction rather than on the
            // first call.
            if (webBinding == null)
            {
                throw new ArgumentNullException("webBinding");
            }

            this.webBinding = webBinding;
        }

        public string EncryptString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            string encryptedString;

            using (var connection = this.webBinding.Init<IUserService>())
            {
                encryptedString = connection.Channel.EncryptString(value);
            }

            // For example, "12:345" passes, while "12" and "12:ab" fail, and the rejected reply is
            // put into the exception message.
            if (!new Regex("^(\\d+)(\\:\\d+)+$").IsMatch(encryptedString))
            {
                throw new CryptoException(string.Format("Failed to encrypt string.\r\n{0}", encryptedString));
            }

            return encryptedString;
        }

        public string DecryptString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            string decryptedString;

            using (var connection = this.webBinding.Init<IUserService>())
            {
                decryptedString = connection.Channel.DecryptString(value);
            }

            // Any other reply, including an empty string, is returned as the plaintext.
            if (decryptedString.Equals("error", StringComparison.OrdinalIgnoreCase))
            {
                throw new CryptoException("Failed to decrypt string.");
            }

            return decryptedString;
        }
    }
}
