/*
 * Configures the Windows service sagentservice through the system's sc.exe during installation.
 * First it sets the service's start type to delayed automatic start, then it sets failure actions
 * that restart the service. The WixSharp entry point ConfigureObraLioService creates an instance
 * and calls the base Run, which loads no properties here and then runs the two sc commands in
 * order. Each command runs as a hidden child process and the action waits for it to finish. Errors
 * from the first command are logged and swallowed, so the second command still runs.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class ConfigureObraLioServiceCustomAction : VALSAFENCustomAction
    {
        /// <summary>
        /// The path is built from SystemDirectory, so the system's own sc.exe is started instead of
        /// whatever a PATH lookup would find.
        /// </summary>
        private static readonly string ServiceControlExecutable = Path.Combine(System.Environment.SystemDirectory, "sc.exe");

        public ConfigureObraLioServiceCustomAction(Session session)
            : base(session)
        { }

        protected override void ApplyProperties(params string[] properties)
        { }

        protected override void RunInternal()
        {
            ExecServiceControl("config sagentservice start= delayed-auto");
            // reset= 0 sets the failure-count reset period to zero seconds. Each of the three
            // restart/1000 pairs restarts the service 1000 ms after a failure.
            ExecServiceControl(
                "failure sagentservice reset= 0 actions= restart/1000/restart/1000/restart/1000");
        }

        private void ExecServiceControl(string command)
        {
            this.LogMethodStart("ExecServiceControl " + command);
            try
            {
                var processStartInfo = new ProcessStartInfo(ServiceControlExecutable);

                if (!string.IsNullOrEmpty(command))
                    processStartInfo.Arguments = command;

                processStartInfo.CreateNoWindow = true;
                // UseShellExecute must be false for CreateNoWindow to take effect.
                processStartInfo.UseShellExecute = false;

                var process = new Process();
                process.StartInfo = processStartInfo;
                process.EnableRaisingEvents = true;

                using (process)
                {
                    process.Start();
                    // Blocks until sc exits. Its exit code is not read, so only exceptions from
                    // starting or waiting reach the catch below.
                    process.WaitForExit();
                }

                this.LogMethodDone("ExecServiceControl " + command);
            }
            catch (System.Exception ex)
            {
                this.LogMethodError(ex, "ExecServiceControl " + command);
            }
        }

        [CustomAction]
        public static ActionResult ConfigureObraLioService(Session session)
        {
            try
            {
                LogMethodStart(session);
                var action = new ConfigureObraLioServiceCustomAction(session);
                action.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (System.Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create()
        {
            // Return.ignore lets setup go on even when the action returns Failure. Being deferred
            // without impersonation, it runs with the installer's system rights. NOT_BeingRemoved
            // skips it on uninstall.
            return new ManagedAction(
                ConfigureObraLioService,
                Return.ignore,
                When.Before,
                Step.InstallInitialize,
                Condition.NOT_BeingRemoved,
                Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 5810,
                Execute = Execute.deferred,
                Impersonate = false,
                Id = "ConfigureObraLioService"
            };
        }
    }
}
