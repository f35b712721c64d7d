/*
 * Supplies the update channel's location and build type from application settings and adds a
 * connectivity wait. The base URI is the folder part of the configured backup-manager URL, so any
 * page name and query are dropped. WaitForInternet polls that URI until it answers or the timeout
 * runs out.
 */
using Operations;

using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Settings;

using System;

using System.Diagnostics;

using System.Net;

using System.Threading;

namespace Updater.Shared
{
    public abstract class UpdateChannelWrapper : UpdateChannelWrapperBase
    {
        public override Uri BaseUri => GetDirectory(new Uri(RebrandingHolder.OnlineBackupManagerUrl));

        private static Uri GetDirectory(Uri input)
        {
            // GetLeftPart drops the query and fragment, and the substring keeps everything up to
            // and including the last slash. For example, a path "/a/b/page" with "?x=1" becomes
            // "/a/b/".
            var url = input.GetLeftPart(UriPartial.Path);
            return new Uri(url.Substring(0, url.LastIndexOf('/') + 1));
        }

        protected override string BuildType => ApplicationSettings.BuildTypeString;

        public bool WaitForInternet(TimeSpan timeout)
        {
            using (var operation =
                this.Operation(
                    $"{nameof(WaitForInternet)}: {BaseUri}", 0, ReportLogModes.Log))
            {
                var stopWatch = Stopwatch.StartNew();
                // The timeout is checked only before each attempt, so a 30-second timeout allows
                // about three attempts spaced 10 seconds apart, plus the time each request takes.
                while (stopWatch.Elapsed < timeout)
                {
                    try
                    {
                        using (var webClient = new WebClient())
                        using (webClient.OpenRead(BaseUri))
                        {
                            return true;
                        }
                    }
                    catch (WebException webException)
                    {
                        // A 403 reply still proves the server is reachable, so it counts as
                        // success.
                        if ((webException.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Forbidden)
                        {
                            return true;
                        }

                        operation.Warn(webException);
                        Thread.Sleep(10000);
                    }
                    catch (Exception exception)
                    {
                        operation.Warn(exception);
                        Thread.Sleep(10000);
                    }
                }

                return false;
            }
        }
    }
}
