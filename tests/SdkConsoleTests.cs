using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 014's SDK console against the background service started from its exe; the
    /// console takes the SDK address from its config (SDKUrl, net.tcp://127.0.0.1:18738).
    /// </summary>
    public class SdkConsoleTests
    {
        // The console's verbs typed on its prompt: sign in, put a folder in the backup set, save it
        // and run the online backup now; the console prints what the service answered to each (the
        // backup job comes back queued under the signed-in account), and the service's agent then
        // uploads the file to the stand-in (the vendor's own storage, at the upload server the
        // account info names).
        [Fact]
        public void ConsoleSignsInAndRunsAnOnlineBackupThroughTheService()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sdkconsole-" + Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(data.FullName, "a.txt"), "contents of a");
            string login = "sven" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                standIn.Start();
                standIn.CreateAccount(login, "secret1", "Sven", "sven@example.test", false, false);
                var log = new StringBuilder();
                using (var service = ObraLioServiceTests.StartProgram("ObraLio.Service.exe", "-d", log))
                {
                    Process console = null;
                    try
                    {
                        Assert.True(ObraLioServiceTests.WaitForPort(18738, TimeSpan.FromSeconds(60)));
                        console = ObraLioServiceTests.StartProgram("VALSAFEN.SDK.ConsoleApp.exe", "");
                        var output = new StringBuilder();
                        console.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                        console.BeginOutputReadLine();
                        Func<string, bool> waitFor = text =>
                        {
                            for (int i = 0; i < 120; i++, Thread.Sleep(500))
                                lock (output)
                                    if (output.ToString().Contains(text))
                                        return true;
                            return false;
                        };

                        console.StandardInput.WriteLine("signin " + login + " secret1");
                        Assert.True(waitFor("Signed in as " + login + " with token"), output.ToString());
                        console.StandardInput.WriteLine("obsiad " + data.FullName);
                        console.StandardInput.WriteLine("obsis");
                        console.StandardInput.WriteLine("obrun");
                        Assert.True(waitFor("JobId="), output.ToString());
                        Assert.Contains("IsWarning=False", output.ToString());
                        Assert.Contains("BackupState=Queued", output.ToString());
                        Assert.Contains("AccountLogin='" + login + "'", output.ToString());
                        Assert.DoesNotContain("Exception", output.ToString());

                        Func<bool> uploaded = () => standIn.Store.Read(d => d.Files.Any(f => f.UserName == login && f.FileName == "a.txt"));
                        for (int i = 0; i < 240 && !uploaded(); i++)
                            Thread.Sleep(500);
                        lock (log)
                            Assert.True(uploaded(), log.ToString());
                        var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "a.txt").Versions.Single());
                        Assert.True(new FileInfo(standIn.Store.BlobPath(login, version.ServerFileName)).Length > 0);
                    }
                    finally
                    {
                        if (console != null && !console.HasExited)
                            console.Kill();
                        service.StandardInput.WriteLine("stop");
                        if (!service.WaitForExit(30000))
                            service.Kill();
                    }
                }
            }
        }
    }
}
