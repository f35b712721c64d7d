using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Utils.Rc.Common;

namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// Logs in to the hub's channel: the login info T given by the subclass is posted as JSON to
    /// baseUrl + loginPath, and the cookies the server sets on a succeeded login are returned.
    /// </summary>
    public abstract class BaseHubCookiesProvider<T> : IHubCookiesProvider
    {
        public abstract T GetNewLoginInfo();

        public List<Cookie> GetNewCookies(string baseUrl, string loginPath)
        {
            var loginUrl = baseUrl.TrimEnd('/') + loginPath;
            var request = (HttpWebRequest)WebRequest.Create(loginUrl);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.CookieContainer = new CookieContainer();

            var body = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(GetNewLoginInfo()));
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }

            HubAuthResult result;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<HubAuthResult>(reader.ReadToEnd());
            }

            if (result == null || !result.Succeeded)
            {
                throw new HubLoginException("Hub login failed: " + (result == null ? "no answer" : result.Details));
            }

            return request.CookieContainer.GetCookies(new Uri(loginUrl)).Cast<Cookie>().ToList();
        }
    }
}
