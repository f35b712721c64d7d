using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The background service (issue 22). The service and the SDK console read their addresses
    /// from build/App.config: the account services at http://127.0.0.1:8780, the agent at
    /// net.tcp://127.0.0.1:18737 and its SDK at net.tcp://127.0.0.1:18738.
    /// </summary>
    public class ObraLioServiceTests
    {
        internal static Process StartProgram(string exe, string args)
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, exe) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
        }

        internal static bool WaitForPort(int port, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                try
                {
                    using (var client = new System.Net.Sockets.TcpClient())
                    {
                        client.Connect("127.0.0.1", port);
                        return true;
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    Thread.Sleep(500);
                }
            }
            return false;
        }

        private static int RunOlbConnector(params string[] input)
        {
            using (var connector = StartProgram("OlbConnector.exe", ""))
            {
                foreach (var line in input)
                    connector.StandardInput.WriteLine(line);
                connector.StandardInput.Close();
                Assert.True(connector.WaitForExit(60000));
                return connector.ExitCode;
            }
        }

        // The service started from its exe in console mode (-d, as 021's Program allows) opens the
        // agent and SDK hosts; 053's OlbConnector signs in through the SDK (0: signed in); "stop"
        // ends the service.
        [Fact]
        public void ServiceExeServesTheSdkToOlbConnector()
        {
            string folder = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount("anna", "secret1", "Anna", "anna@example.test", false, true);
                using (var service = StartProgram("ObraLio.Service.exe", "-d"))
                {
                    try
                    {
                        // The hosts open on a background task after the start returns; the log goes
                        // to log4net, so the test waits for the SDK port to answer.
                        Assert.True(WaitForPort(18738, TimeSpan.FromSeconds(60)));

                        // (A refused sign-in comes back as a SOAP fault, which Mono's net.tcp client
                        // cannot read, so only the accepted one is asked here.)
                        Assert.Equal(0, RunOlbConnector("login", "anna", "secret1"));

                        service.StandardInput.WriteLine("stop");
                        Assert.True(service.WaitForExit(30000));
                    }
                    finally
                    {
                        if (!service.HasExited)
                            service.Kill();
                    }
                }
            }
        }
    }
}
