using Microsoft.AspNet.SignalR.Client.Transports;
using System.Diagnostics;


namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// Class helps debus hub and transport activity
    /// </summary>
    public interface IHubLog
    {
        /// <summary>
        /// Each line carries the thread, the connection and the hub name, so interleaved activity
        /// can be told apart.
        /// </summary>
        void WriteLine(
            int managedThreadId,
            string connectionId,
            string hubInternalName,
            HubLogLevel logLevel, //enum for levels - Debug, Error etc
            string format, params object[] parameters);
    }
}
