/*
 * Returns the encryption key that belongs to a given account.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IEncKeyProvider
    {
        IEncKey GetKey(Account account);
    }
}
