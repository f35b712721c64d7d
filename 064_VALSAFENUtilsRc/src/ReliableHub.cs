/*
 * Lifecycle states a hub connection can report, and a contract that authorizes against a base URL
 * and path with parameter values and yields cookies.
 */
using System.Collections.Generic;
using System.Net;

using Microsoft.AspNet.SignalR.Client.Hubs;
using Newtonsoft.Json.Linq;


namespace VALSAFEN.Utils.Rc
{
    public enum HubConnectionState
    {
        Connecting = 0,
        Connected,
        Reconnecting,
        Disconnected
    }

    public interface IWebAuthHelper
    {
        List<Cookie> Authorize(string baseUrl, string path, Dictionary<string, string> paramValueSet);
    }
}
