using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// A server the client calls on behalf of one account (read off RemoteServer).
    /// </summary>
    public interface IRemoteServer
    {
        string ServerName { get; }
        Credentials Credentials { get; }
        System.Net.IWebProxy Proxy { get; set; }
    }
}
