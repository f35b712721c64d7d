/*
 * Gives running ObraLio.Service processes time to exit before InstallInitialize, on every install,
 * repair or removal. The action waits up to ten seconds for each matching process in turn, so two
 * instances can hold setup for up to twenty seconds. Nothing is killed. The boolean result of
 * WaitForExit is not read, so a wait that times out is logged as done, just like an exit. All
 * errors are logged without failing the action.
 */
using System;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class WaitForObraLioExitCustomAction : VALSAFENCustomAction
    {
        private static readonly string[] ProcessNames = { "ObraLio.Service" };
        /// <summary>
        /// Milliseconds per process, used as the WaitForExit timeout.
        /// </summary>
        private const int WaitTimeout = 10000;//10 seconds

        public WaitForObraLioExitCustomAction(Session session)
            : base(session)
        { }

        protected override void ApplyProperties(params string[] properties)
        {
        }
        protected override void RunInternal()
        {
            try
            {
                foreach (var processName in ProcessNames)
                {
                    // Matched without the .exe extension. With no matches, a count of 0 is logged
                    // and the loop moves on at once.
                    var processes = Process.GetProcessesByName(processName);
                    this.LogValue($"Process {processName}, Count", processes.Length);
                    foreach (var process in processes)
                    {
                        this.LogValue("Waiting for process", process.Id);
                        try
                        {
                            process.WaitForExit(WaitTimeout);
                            this.LogValue("Waiting for process, done", process.Id);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one process is logged, and the loop moves on to the
                            // next process.
                            Session.Log(ex.Message + " on waiting for " + processName + ".");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogMethodError(ex);
            }
        }

        [CustomAction]
        public static ActionResult WaitForObraLioExit(Session session)
        {
            try
            {
                LogMethodStart(session);
                var action = new WaitForObraLioExitCustomAction(session);
                action.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create()
        {
            // Condition.Always makes it run in every installer mode, and Return.ignore means its
            // result never stops setup.
            return new ManagedAction(
                WaitForObraLioExit,
                Return.ignore,
                When.Before,
                Step.InstallInitialize,
                Condition.Always,
                Sequence.InstallExecuteSequence)
                       {
                           SequenceNumber = 1950,
                           Execute = Execute.immediate,
                           Impersonate = false,
                           Id = "WaitForObraLioExit"
                       };
        }
    }
}
