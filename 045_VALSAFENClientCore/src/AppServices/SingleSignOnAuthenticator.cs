using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Json;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    ///     Uses single sing on approach.
    /// </summary>
    public class SingleSignOnAuthenticator : ISingleSignOnAuthenticator
    {
        /// <summary>
        /// Each failed poll multiplies the pause by this factor: 1s, 1.5s, 2.25s, 3.375s, and so
        /// on, up to MaxWaitingPause.
        /// </summary>
        public const double PauseIncrement = 1.5;

        public readonly TimeSpan MaxWaitingPause = TimeSpan.FromSeconds(10);

        /// <summary>
        ///     Starts pair of requests to redirect user to login webpage and waits for user to enter their credentials.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="authService"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public async Task<Credentials> Authenticate(string userName, IAuth authService, CancellationToken cancel)
        {
            // The create-token reply must be JSON with ExternalToken and Token; a missing key
            // fails here before any browser page opens.
            var responseToken = JsonValue.Parse(RequestTokens());
            var externalToken = (string)responseToken["ExternalToken"];
            var requestToken = (string)responseToken["Token"];

            // The external token goes to the browser, while the request token stays private and is
            // used to collect the result.
            ShowLoginPage(externalToken, userName);

            var creds = await WaitForAuth(requestToken, cancel);
            // The SSO credentials are passed to the auth service before they are returned; its two
            // null arguments are left as given.
            authService.Auth(creds, null, null);
            return creds;
        }

        /// <summary>
        ///     Sends a request to SSO web service to generate tokens.
        /// </summary>
        /// <returns>Json parsable string.</returns>
        public virtual string RequestTokens()
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // An empty POST body is enough to have the service create a new token pair.
                return client.UploadString($"{ApplicationSettings.UrlSsoHost}/sso/CreateToken", string.Empty);
            }
        }

        /// <summary>
        ///     Opens login page so user can authenticate. This method essentially redirects user to the URL constructed from the
        ///     parameters.
        /// </summary>
        /// <param name="externalToken">Token to be shown to the user. Needed to authenticate on the website.</param>
        /// <param name="userName">User name sent to web site just to be shown to the user.</param>
        public virtual void ShowLoginPage(string externalToken, string userName)
        {
            // Only the user name is escaped; the token is put into the query as it arrives.
            var url = new Uri(
                $"{ApplicationSettings.UrlSsoHost}/account/sso?token={externalToken}&userName={Uri.EscapeDataString(userName)}");

            // Opens the URL with the default shell handler, which is usually the user's browser.
            Process.Start(url.AbsoluteUri);
        }

        /// <summary>
        ///     We have to wait user for 5 minutes to enter their login and password.
        /// </summary>
        public virtual TimeSpan WaitForAuthTimeout => TimeSpan.FromMinutes(5);

        /// <summary>
        /// The polling loop runs on its own task so the caller's thread is never blocked by the
        /// sleeps.
        /// </summary>
        private async Task<Credentials> WaitForAuth(dynamic token, CancellationToken cancel)
        {
            var task = Task.Factory.StartNew(() =>
            {
                var pause = TimeSpan.FromSeconds(1);
                var sw = Stopwatch.StartNew();
                Exception error = null;

                // The timeout counts only total elapsed time, so the last request may begin just
                // before five minutes and finish after.
                while (sw.Elapsed < WaitForAuthTimeout)
                    try
                    {
                        // Cancelling ends the wait with OperationCanceledException, not
                        // AuthException.
                        cancel.ThrowIfCancellationRequested();

                        dynamic response = GetAuthResult(token);
                        // Only WebException is retried; bad JSON or missing keys end the wait at
                        // once.
                        var user = JsonValue.Parse(response);

                        var creds = new Credentials
                        {
                            Login = user["Login"],
                            Password = user["Pass"],
                            IsBySso = true
                        };

                        return creds;
                    }
                    catch (WebException ex)
                    {
                        // This is the normal case when process of login is not finished yet
                        // and method GetAuthResult fails because of that.
                        error = ex;

                        pause = GetNextPauseInterval(pause);

                        // Sleeps in 100 ms steps so a cancel is noticed within about a tenth of a
                        // second, even during the longest pause.
                        var s = Stopwatch.StartNew();

                        while (s.Elapsed < pause)
                        {
                            cancel.ThrowIfCancellationRequested();
                            Thread.Sleep(100);
                        }
                    }

                // To leave the method we will get either exception above or one bellow.
                throw new AuthException(Resources.AuthenticationFailed, error);
            }, cancel);

            // The cancel token passed to StartNew also stops the task from starting if it is
            // already cancelled.
            return await task;
        }

        /// <summary>
        ///     Sends request to SSO service to get authentication results.
        /// </summary>
        /// <param name="token">Token used for this request.</param>
        /// <returns>Json parsable string.</returns>
        protected virtual string GetAuthResult(dynamic token)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                NameValueCollection val = new NameValueCollection();
                // The token is sent as form field "token" in a POST body, not in the URL.
                val.Add("token", token);
                var reqparm = val;


                byte[] responsebytes =
                    client.UploadValues($"{ApplicationSettings.UrlSsoHost}/sso/GetUserData", "POST", reqparm);
                return Encoding.UTF8.GetString(responsebytes);
            }
        }

        public TimeSpan GetNextPauseInterval(TimeSpan prevPause)
        {
            // Once the pause reaches the cap it stays at the cap; one step can go past 10s (7.59s
            // becomes 11.39s) before it is clamped.
            if (prevPause >= MaxWaitingPause)
                return MaxWaitingPause;

            return TimeSpan.FromMilliseconds(prevPause.TotalMilliseconds * PauseIncrement);
        }
    }
}
