/*
 * Contract for any object carrying a settable user name and password pair.
 */
namespace VALSAFEN.Contracts.Shared
{
    public interface IAuthHeader
    {
        string Password { get; set; }
        string UserName { get; set; }
    }
}
