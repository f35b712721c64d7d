/*
 * Lets callers read and set a user name and token on any object that implements it.
 */
namespace VALSAFEN.Contracts.BackupServer
{
    public interface ITokenHolder
    {
        string UserName { get; set; }
        string Token { get; set; }
    }
}
