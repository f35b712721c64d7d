/*
 * Exposes a username only.
 */
namespace DorbeVex.Client.Library.Tools.CrashReport
{
    public interface IUserInfo
    {
        string Username { get; }
    }
}
