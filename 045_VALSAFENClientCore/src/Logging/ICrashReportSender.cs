/*
 * Sends a crash log together with its crash message.
 */
namespace VALSAFEN.Client.Core.Logging
{
    public interface ICrashReportSender
    {
        void Send(string crashLog, string crashMessage);
    }
}
