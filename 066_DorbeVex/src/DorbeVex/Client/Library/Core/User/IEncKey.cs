/*
 * Supplies an encryption secret as a SecureString and its hash as a string.
 */
using System.Security;
namespace DorbeVex.Client.Library.Core.User {
    public interface IEncKey {
        string GetSecretHash();
        SecureString GetSecret();
    }
}
