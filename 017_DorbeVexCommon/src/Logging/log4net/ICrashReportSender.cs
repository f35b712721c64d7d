/*
 * Contract for sending a crash log together with its crash message.
 */
namespace DorbeVex.Common.Logging.log4net
{
    public interface ICrashReportSender
    {
        void Send(string crashLog, string crashMessage);
    }
}
