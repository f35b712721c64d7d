// Stand-in for the vendor's servers (see StandIn.cs): `mono bin/ServerStandIn.exe [dataFolder]
// [httpPort] [blobPort] [hubPort]` serves on 127.0.0.1 until stopped and prints the settings that point the
// client at it.
using System;
using System.Linq;
using System.Threading;

namespace VALSAFEN.Stubs.ServerStandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : "standin-data";
            int httpPort = args.Length > 1 ? int.Parse(args[1]) : 8780;
            int blobPort = args.Length > 2 ? int.Parse(args[2]) : 8782;
            int hubPort = args.Length > 3 ? int.Parse(args[3]) : 8783;
            using (var standIn = new StandIn(folder, httpPort, blobPort))
            using (var hub = new HubStandIn(hubPort))
            {
                standIn.Start();
                hub.AccountOfToken = token => standIn.Store.Read(d => d.Accounts.FirstOrDefault(a => a.Token == token)?.UserName);
                hub.Start();
                hub.WatchScripts(System.IO.Path.Combine(standIn.Store.Folder, "hub-scripts"));
                Console.WriteLine("Server stand-in on 127.0.0.1, data in " + standIn.Store.Folder);
                Console.WriteLine("UrlInfiniscale, UrlCentralManagement, UrlEmailRelay = " + standIn.BaseUrl);
                Console.WriteLine("Backup server = " + standIn.BackupHost + ", upload server = " + StandIn.UploadHost);
                Console.WriteLine("UrlRebranding = " + standIn.ContentUrl);
                Console.WriteLine("Remote-control hub URL = " + hub.Url);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
