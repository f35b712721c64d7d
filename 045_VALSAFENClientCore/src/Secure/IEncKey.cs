/*
 * Encryption key that gives a secret hash, the secret as a SecureString, and encryptor and
 * decryptor transforms, each taking a WebExecutor.
 */
using VALSAFEN.Client.Core.Helpers;
using System.Security;
using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Secure
{
    public interface IEncKey
    {
        string GetSecretHash();
        SecureString GetSecret(WebExecutor executor);
        ICryptoTransform GetEncryptor(WebExecutor executor);
        ICryptoTransform GetDecryptor(WebExecutor executor);
    }
}
