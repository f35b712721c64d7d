/*
 * Supplies the encryption key for an Account; the using alias binds IEncKey to the VALSAFEN secure
 * type explicitly.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using VALSAFEN.Client.Core.Secure;
    using DorbeVex.Client.Library.Core.User;
    using VALSAFEN.Client.Core.AccountManagement.User;
    using IEncKey = VALSAFEN.Client.Core.Secure.IEncKey;

    public interface IEncKeyProvider
    {
        IEncKey GetKey( Account account );
    }
}
