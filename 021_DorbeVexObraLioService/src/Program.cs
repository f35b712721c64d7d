/*
 * Entry point. With -d or --debug in any letter case, it logs every level to the console and runs
 * the service in-process under an ImpersonateSystem impersonator until the user types stop.
 * Otherwise it hands AgentService to the Windows service control manager.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Common;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Client.Core.Init;
using DorbeVex.Client.Library.Tools.CrashReport;

namespace DorbeVex.ObraLio.Service
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            // Any argument that matches either switch turns on console mode; other arguments are
            // ignored.
            var useConsoleMode = args.FirstOrDefault(a => a.Equals("-d", StringComparison.OrdinalIgnoreCase) || a.Equals("--debug", StringComparison.OrdinalIgnoreCase)) != null;

            UnhandledExceptionsLogger.StartListenForUnhandledExceptions();
            if (useConsoleMode)
            {
                var factory = new ConsoleLogFactory(LogLevel.Debug | LogLevel.Info | LogLevel.Warning | LogLevel.Error | LogLevel.Fatal);

                Bootstrapper.SetupLogger(factory);
            }

            var service = new AgentService();
            if (useConsoleMode)
            {
                // Disposing the impersonator ends the impersonation after StopService has run.
                using (var impersonator = new ImpersonateSystem())
                {
                    impersonator.Impersonate();

                    // The finally block closes the host even when starting fails or the loop exits
                    // through an exception.
                    try
                    {
                        service.StartService();
                        string c;
                        do
                        {
                            Console.WriteLine("Enter 'stop' to stop debug...");
                            c = Console.ReadLine();
                        }
                        while (!"stop".Equals(c, StringComparison.OrdinalIgnoreCase));
                    }
                    finally
                    {
                        service.StopService();
                    }
                }
            }
            else
            {
                ServiceBase.Run(service);
            }
        }

#pragma warning disable 169

        /// <summary>
        /// Calls to this method compile only in DEBUG builds; it launches a debugger unless one is
        /// already attached.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void LaunchDebuger()
        {
            if (!System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Launch();
        }

#pragma warning restore 169
    }
}
