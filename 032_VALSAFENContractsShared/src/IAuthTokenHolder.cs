/*
 * Contract holding a settable authentication token with its user name; a class implementing this
 * and IAuthHeader satisfies both UserName members with one property.
 */
namespace VALSAFEN.Contracts.Shared
{
    public interface IAuthTokenHolder
    {
        string AuthenticationToken { get; set; }
        string UserName { get; set; }
    }
}
