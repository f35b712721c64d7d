namespace DorbeVex.Client.Library.AppServices
{
    using System;
    using System.Text;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    using VALSAFEN.Contracts.Pelnotia.UMS.UserService;
    using VALSAFEN.Contracts.Shared;

    using DorbeVex.Client.Library.Web;
    using VALSAFEN.Client.Core.AppServices;
    using VALSAFEN.Client.Core.Web;

    /// <summary>
    /// This class contains the methods which will operate the encryption/decryption
    /// </summary>
    public class CryptoService : ICryptoService
    {
        #region Private Variables

        /// <summary>
        /// This variable is responsible for 
        /// managing the encryption details
        /// </summary>
        private readonly Rijndael _cryptoProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Contructor for initializing the class
        /// </summary>        
        public CryptoService(string key = null)
        {
            // A null or empty key leaves _cryptoProvider null, so CreateEncryptor and
            // CreateDecryptor then return null.
            if (string.IsNullOrEmpty(key)) return;

            var sha = SHA256.Create();
            var keyHashed = sha.ComputeHash(new ASCIIEncoding().GetBytes(key));

            // Create the 128 bits key based on the key used for encryption.
            var rijKey = new byte[128 / 8];
            // Only the first 16 bytes of the 32-byte SHA-256 digest become the 128-bit key.
            Array.Copy(keyHashed, rijKey, 128 / 8);

            _cryptoProvider = Rijndael.Create();
            _cryptoProvider.Mode = CipherMode.ECB;
            _cryptoProvider.Padding = PaddingMode.ISO10126;
            _cryptoProvider.KeySize = 128;

            // Key is assigned after KeySize because setting KeySize discards any key already set.
            _cryptoProvider.Key = rijKey;
        }

        #endregion

        #region Methods

        #region Public Methods

        public string EncryptString(string value)
        {
            // Null or empty input returns empty without calling the service.
            if (string.IsNullOrEmpty(value)) return string.Empty;

            string encrypted;
            // Encryption is done by the remote user service, not the local provider; the proxy is
            // disposed after the call.
            using (var ums = WS.Init<IUserService>())
            {
                encrypted = ums.Channel.EncryptString(value);
            }

            // make sure that the encrypted string matches a hexadecimal numbers
            var _regex = new Regex(@"\A\b[0-9a-fA-F]+\b\Z");
            // The whole result must be one or more hex digits, so an empty reply also throws.
            if (!_regex.IsMatch(encrypted))
            {
                throw new CryptoException(string.Format("Encrypted string '{0}' does not match format", encrypted));
            }

            return encrypted;
        }

        /// <summary>
        /// This methods decrypt the string value for use in the application
        /// </summary>        
        /// <param name="value">The string value to decrypt</param>
        /// <returns>The decrypted string</returns>
        public string DecryptString(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            string decrypeted;
            using (var ums = WS.Init<IUserService>())
            {
                decrypeted = ums.Channel.DecryptString(value);
            }
            // The service reports failure with the text "unknow", matched ignoring case, so a
            // decrypted value equal to it also throws.
            if (decrypeted.Equals("unknow", StringComparison.OrdinalIgnoreCase))
                throw new CryptoException("Fail to decrypt");
            return decrypeted;
        }

        /// <summary>
        /// This mehods crreate a new encryptor
        /// </summary>
        /// <returns>The encryptor to return</returns>
        public ICryptoTransform CreateEncryptor()
        {
            return _cryptoProvider != null ? _cryptoProvider.CreateEncryptor() : null;
        }

        /// <summary>
        /// This methods create a new decryptor
        /// </summary>     
        /// <returns>The decryptor to return</returns>
        public ICryptoTransform CreateDecryptor()
        {
            return _cryptoProvider != null ? _cryptoProvider.CreateDecryptor() : null;
        }

        #endregion

        #endregion
    }
}
