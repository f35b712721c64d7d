/*
 * Supplies the key from which encryptors and decryptors are built, either derived locally or
 * fetched from a server. LocalEncKey derives it from a username salt and the protected passphrase,
 * has the server verify its hash, then caches it. RemoteEncKey asks the backup server for the key
 * and caches it. Each class builds transforms from its cached secret on every call and locks only
 * while the secret is still unset.
 */
using System;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Web;
using System.Security;
using System.Text;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Secure
{
    public class LocalEncKey : IEncKey
    {
        private readonly object sync = new object();
        private readonly IInfiniscaleServer pelnotia;
        private readonly string username;
        private readonly string passPhraseEncrypted;
        private readonly Cryptor cryptor = Cryptor.NewUltrasafeMax(true);
        private SecureString secret;

        /// <summary>
        /// A null server or an empty username raises ArgumentNullException, and an empty protected
        /// passphrase raises PassPhraseNotProvidedException, so MakeSecret gets non-empty input.
        /// </summary>
        public LocalEncKey(IInfiniscaleServer pelnotia, string username, string passPhraseEncrypted)
        {
            if (pelnotia == null) throw new ArgumentNullException("pelnotia");
            if (string.IsNullOrEmpty(username)) throw new ArgumentNullException("username");
            if (string.IsNullOrEmpty(passPhraseEncrypted)) throw new PassPhraseNotProvidedException();

            this.pelnotia = pelnotia;
            this.username = username;
            this.passPhraseEncrypted = passPhraseEncrypted;
        }

        /// <summary>
        /// Derives and verifies only on the first call. If verification throws, the field stays
        /// null and the next call repeats both steps. The second check inside the lock stops two
        /// racing callers from both deriving and verifying.
        /// </summary>
        public SecureString GetSecret(WebExecutor executor)
        {
            if (secret == null)
            {
                lock (sync)
                {
                    if (secret == null)
                    {
                        var newKey = MakeSecret(Salt.New(username), passPhraseEncrypted);
                        pelnotia.VerifyPassPhraseHash(CreateHash(newKey, Salt.New(username)), executor.Cancel);
                        secret = newKey;
                    }
                }
            }
            return secret;
        }

        public string GetSecretHash()
        {
            return GetSecretHash(username, passPhraseEncrypted);
        }

        /// <summary>
        /// Needs no instance, so a hash can be made from stored credentials alone. Here one
        /// Salt.New result feeds both the derivation and the hash, whereas GetSecret calls Salt.New
        /// separately for each step.
        /// </summary>
        public static string GetSecretHash(string username, string encryptedPhrase)
        {
            var saltKeyExplicitEncryptor = Salt.New(username);
            return CreateHash(MakeSecret(saltKeyExplicitEncryptor, encryptedPhrase), saltKeyExplicitEncryptor);
        }

        public ICryptoTransform GetEncryptor(WebExecutor executor)
        {
            return cryptor.GetEncryptor(GetSecret(executor));
        }

        public ICryptoTransform GetDecryptor(WebExecutor executor)
        {
            return cryptor.GetDecryptor(GetSecret(executor));
        }

        /// <summary>
        /// Joins the salt bytes, followed by the UTF-8 bytes of the unprotected passphrase, into
        /// one buffer. It computes HMAC-SHA256 over that buffer, keyed with the same buffer, and
        /// returns the 32-byte digest as hex text in a SecureString. For example, a 16-byte salt
        /// and the passphrase "abc" give a 19-byte buffer and key.
        /// </summary>
        private static SecureString MakeSecret(byte[] salt, string encryptedPassPhrase)
        {
            var passPhrase = Encoding.UTF8.GetBytes(ProtectString.Unprotect(encryptedPassPhrase));
            var data = new byte[salt.Length + passPhrase.Length];
            Buffer.BlockCopy(salt, 0, data, 0, salt.Length);
            Buffer.BlockCopy(passPhrase, 0, data, salt.Length, passPhrase.Length);
            try
            {
                using (var hmac = new HMACSHA256(data))
                {
                    return hmac.ComputeHash(data).ToHex().ToSecureString();
                }
            }
            catch (InvalidOperationException ex)
            {
                if (CryptoConfig.AllowOnlyFipsAlgorithms)
                    throw new FIPSNotSupportedException(@"FIPS is not supported", ex);
                throw;
            }
        }

        private static string CreateHash(SecureString input, byte[] salt)
        {
            return PasswordHash.CreateHash(input.ToInsecureString(), salt);
        }
    }

    public class RemoteEncKey : IEncKey
    {
        private readonly object sync = new object();
        private readonly IBackupServer backupserver;
        private readonly Cryptor cryptor = Cryptor.NewAes256();

        private SecureString enckey;

        public RemoteEncKey(IBackupServer backupserver)
        {
            if (backupserver == null) throw new ArgumentNullException("backupserver");
            this.backupserver = backupserver;
        }

        /// <summary>
        /// Fetches the key only on the first successful call. Cancellation and
        /// InvalidEncryptionKeyHashException pass through as they are. Any other failure becomes
        /// CannotRetrieveEncryptionKeyException carrying the original message, and the field stays
        /// null so a later call tries again.
        /// </summary>
        public SecureString GetSecret(WebExecutor executor)
        {
            if (enckey == null)
            {
                lock (sync)
                {
                    if (enckey == null)
                    {
                        try
                        {
                            enckey = backupserver.GetEncKey(executor);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (InvalidEncryptionKeyHashException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new CannotRetrieveEncryptionKeyException(
                                "Invalid Encryption key. Failed to receive response from remote server. {0}".F(ex.Message), ex);
                        }
                    }
                }
            }
            return enckey;
        }

        public ICryptoTransform GetEncryptor(WebExecutor executor)
        {
            return cryptor.GetEncryptor(GetSecret(executor));
        }

        public ICryptoTransform GetDecryptor(WebExecutor executor)
        {
            return cryptor.GetDecryptor(GetSecret(executor));
        }

        /// <summary>
        /// Returns null because this key is fetched rather than derived, so there is no local hash
        /// to give.
        /// </summary>
        public string GetSecretHash()
        {
            return null;
        }
    }
}
