/*
 * Supplies the current user name for crash reporting.
 */
namespace VALSAFEN.Client.Core.Logging.CrashReport
{
    public interface IUserInfo
    {
        string Username { get; }
    }
}
