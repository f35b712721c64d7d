using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Contracts.RemoteControl.XmlCommands;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The background service. The service and the SDK console read their addresses
    /// from build/App.config: the account services at http://127.0.0.1:8780, the agent at
    /// net.tcp://127.0.0.1:18737 and its SDK at net.tcp://127.0.0.1:18738.
    /// </summary>
    public class ObraLioServiceTests
    {
        // The programs log to standard error as well as to their log file: the error stream is read
        // away (into errors, when given), or a full pipe would hold the program at its next log line.
        internal static Process StartProgram(string exe, string args, StringBuilder errors = null, string monoOptions = "")
        {
            var program = Process.Start(new ProcessStartInfo("mono", monoOptions + " \"" + Path.Combine(TestPaths.Bin, exe) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            program.ErrorDataReceived += (s, e) => { if (errors != null) lock (errors) errors.AppendLine(e.Data); };
            program.BeginErrorReadLine();
            return program;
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

                        // The proxy command signs in and stores the proxy the agent then uses.
                        Assert.Equal(0, RunOlbConnector("proxy", "anna", "secret1", "0", "proxy.example.test", "3128", "user", "secret"));
                        Assert.Contains("<Address>proxy.example.test</Address>", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VALSAFEN", "InternetSettings.xml")));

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

        // The idle service's hosts wait for their next client without a loop of caught
        // errors (Mono's net.tcp listener threw ArgumentOutOfRangeException "timeout", some forty a
        // second, at every wait with a ReceiveTimeout longer than a wait handle takes).
        [Fact]
        public void IdleServiceThrowsNothingInALoop()
        {
            var trace = new StringBuilder();
            using (var service = StartProgram("ObraLio.Service.exe", "-d", null, "--trace=E:System.ArgumentOutOfRangeException"))
            {
                try
                {
                    service.OutputDataReceived += (s, e) => { lock (trace) trace.AppendLine(e.Data); };
                    service.BeginOutputReadLine();
                    Assert.True(WaitForPort(18738, TimeSpan.FromSeconds(60)));
                    Thread.Sleep(2000);
                    service.StandardInput.WriteLine("stop");
                    Assert.True(service.WaitForExit(30000));
                }
                finally
                {
                    if (!service.HasExited)
                        service.Kill();
                }
            }
            lock (trace)
                Assert.DoesNotContain("ArgumentOutOfRangeException", trace.ToString());
        }

        // The service connects each account signed in to it to the remote-control hub
        // (UrlRemoteControlHub, the hub stand-in on 8783) at its start; a recovery script the hub
        // sends restores the backed-up file into the script's folder through the service's SDK, the
        // result comes back to the hub, and "stop" closes the connection.
        [Fact]
        public void ServiceRunsARecoveryScriptFromTheHubAndAnswersItsResult()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            using (var hub = new HubStandIn(8783))
            {
                var account = RestoreTests.SignInWithBackedUpFile(standIn, folder, "hugo", out byte[] content);
                hub.Start();
                // The service keeps its own accounts: the account signs in to it first, and the
                // service opens the connections at its next start.
                using (var service = StartProgram("ObraLio.Service.exe", "-d"))
                {
                    Assert.True(WaitForPort(18738, TimeSpan.FromSeconds(60)));
                    Assert.Equal(0, RunOlbConnector("login", account.Login, "secret1"));
                    service.StandardInput.WriteLine("stop");
                    Assert.True(service.WaitForExit(30000));
                }
                using (var service = StartProgram("ObraLio.Service.exe", "-d"))
                {
                    try
                    {
                        for (int i = 0; i < 120 && hub.ClientCount == 0; i++)
                            Thread.Sleep(500);
                        Assert.Equal(1, hub.ClientCount);

                        string target = Path.Combine(folder, "restored");
                        Directory.CreateDirectory(target);
                        var command = new RecoveryXmlCommand
                        {
                            UserName = account.Login, WaitingTimeoutSec = 120, FileToRestore = Path.Combine("PC1", "docs", "a.txt"),
                            DestinationPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(target)),
                            ConflictResolutionType = RecoveryXmlCommand.ConflictResolutionTypes.Override
                        };
                        var body = new StringWriter();
                        new XmlSerializer(typeof(RecoveryXmlCommand)).Serialize(body, command);
                        hub.SendToClients("ExecuteScript", new ExecuteScriptData { CommandId = "restore-1", ScriptTypeCode = (int)ScriptTypeCodes.XmlCommand, ScriptBody = body.ToString() });

                        HubStandIn.HubCall call;
                        do
                            call = hub.NextCall(TimeSpan.FromSeconds(120));
                        while (call != null && call.Method != "NotifyScriptExecuted");
                        Assert.NotNull(call);
                        Assert.Equal("restore-1", (string)call.Args[0]["CommandId"]);
                        Assert.True((int)call.Args[0]["ExitCode"] == 0, (string)call.Args[0]["ScriptOutput"]);
                        Assert.Equal(content, File.ReadAllBytes(Path.Combine(target, "a.txt")));

                        // The stop closes the hub connections first (the SDK session the script used
                        // may hold the exit for its close timeout here, see SdkXmlCommandExecutorBase).
                        service.StandardInput.WriteLine("stop");
                        for (int i = 0; i < 60 && hub.ClientCount > 0; i++)
                            Thread.Sleep(500);
                        Assert.Equal(0, hub.ClientCount);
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
