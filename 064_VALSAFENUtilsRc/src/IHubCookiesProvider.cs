using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Collections.Generic;


namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// Supplies login cookies for the hub connection, built from the base URL and the channel login
    /// path.
    /// </summary>
    public interface IHubCookiesProvider
    {
        /// <summary>
        /// Gets cookies from external provider
        /// </summary>
        List<Cookie> GetNewCookies(string baseUrl, string loginPath);
    }
}
