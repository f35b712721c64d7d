/*
 * Force-kills a fixed list of processes by name before InstallInitialize during upgrades and
 * removals. KillProcesses handles each name in list order: it finds all running instances and
 * kills them. If anything throws, it repeats the whole lookup, up to five attempts. An error on
 * the fifth attempt is only logged, and the action reads no CustomActionData.
 */
using System;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class TerminateAllRunningProcessesCustomAction : VALSAFENCustomAction
    {
        // ReSharper disable once StringLiteralTypo
        private static readonly string[] Processes = { "SLoader", "LStorage", "VALSAFENLocalBackup", "xd", "OverlayCache", "ValleLin", "sosuploadagent", "SUpdateNotifier", "EvriTro", "SMessaging", "VALSAFEN.SDK.Console", "UpdateChannel" };

        private void TerminateAllProcesses()
        {
            foreach (var process in Processes)
            {
                KillProcesses(process);
            }
        }

        private void KillProcesses(string name)
        {
            // At most five passes. Any pass that finishes without an exception ends the loop
            // through the break below, including a pass that finds no processes.
            for (int attempt = 0; attempt < 5; attempt++)
            {
                try
                {
                    Session.Log("Setup is going to close the following process: {0}", name);
                    // Names are matched without the .exe extension. An empty result still logs "0
                    // process(es)" and the success line.
                    var processes = Process.GetProcessesByName(name);
                    Session.Log("{0} process(es) was found", processes.Length);
                    foreach (var item in processes)
                        item.Kill();
                    Session.Log("Process was successfully terminated");
                }
                catch (Exception ex)
                {
                    Session.Log(ex.Message);
                    continue;
                }
                break;
            }
        }

        public TerminateAllRunningProcessesCustomAction(Session session)
            : base(session)
        { }

        protected override void ApplyProperties(params string[] properties)
        { }

        protected override void RunInternal()
        {
            TerminateAllProcesses();
        }

        [CustomAction]
        public static ActionResult TerminateAllRunningProcesses(Session session)
        {
            try
            {
                LogMethodStart(session);
                var action = new TerminateAllRunningProcessesCustomAction(session);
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
            // Immediate and impersonated, so it runs as the user. Return.ignore means a Failure
            // result does not stop setup.
            return new ManagedAction(
                TerminateAllRunningProcesses,
                Return.ignore,
                When.Before,
                Step.InstallInitialize,
                VALSAFENInstallConditions.UpgradeOrRemove,
                Sequence.InstallExecuteSequence)
                       {
                           SequenceNumber = 504,
                           Execute = Execute.immediate,
                           Impersonate = true,
                           Id = "TerminateAllProcesses"
                       };
        }
    }
}
