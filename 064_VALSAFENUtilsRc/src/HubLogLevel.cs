/*
 * Severity levels for hub log output, numbered upward from Debug at zero to Fatal at four.
 */
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.AspNet.SignalR.Client.Transports;
using System.Diagnostics;


namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// Hub debug level
    /// </summary>
    public enum HubLogLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }
}
