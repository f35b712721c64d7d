/*
 * Runs after InstallFinalize as an immediate, impersonated action and is not run when the product
 * is being removed. It first runs ValleLin.exe from the install folder with the
 * scheduleupdatenotifier argument and waits for it to finish. It then starts ValleLin.exe with no
 * arguments unless one of four checks says to skip. ApplyProperties ignores its arguments and
 * reads INSTALLDIR and DONOTLAUNCHVALLELIN straight from the session. Return.ignore lets the
 * installation go on when this action returns Failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class LaunchValleLinCustomAction : VALSAFENCustomAction
    {
        private string _installDir;
        private bool _doNotLaunchValleLin;

        public LaunchValleLinCustomAction(Session session) : base(session)
        {
        }

        /// <summary>
        /// True when the process's Windows identity is the LocalSystem account. The identity handle
        /// is disposed after the check.
        /// </summary>
        private static bool IsLocalSystem
        {
            get
            {
                using (WindowsIdentity current = WindowsIdentity.GetCurrent())
                {
                    return current.IsSystem;
                }
            }
        }

        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = Session["INSTALLDIR"];
            // This is an exact, case-sensitive match: "true" disables the launch, while "True" or
            // "1" leave it enabled.
            _doNotLaunchValleLin = Session["DONOTLAUNCHVALLELIN"] == "true";
            Session.Log(Session["DONOTLAUNCHVALLELIN"]);
        }

        protected override void RunInternal()
        {
            ScheduleUpdateNotifier();
            LaunchClientUI();
        }

        /// <summary>
        /// Runs regardless of the skip checks in LaunchClientUI, so silent, upgrade and LocalSystem
        /// installs still schedule the notifier. A missing executable throws here and ends the
        /// action with Failure before any launch.
        /// </summary>
        private void ScheduleUpdateNotifier()
        {
            Session.Log("Scheduling update notifier");
            var path = Path.Combine(_installDir, "ValleLin.exe");
            var startInfo = new ProcessStartInfo()
            {
                CreateNoWindow = true,
                FileName = path,
                Arguments = "scheduleupdatenotifier"
            };
            var process = Process.Start(startInfo);
            // Waits for the scheduler to finish. A hang in ValleLin.exe would block the installer
            // at this point.
            process?.WaitForExit();
        }

        private void LaunchClientUI()
        {
            if (_doNotLaunchValleLin)
            {
                Session.Log("DoNotLaunchValleLin is true. Skipping launch of the ValleLin.exe");
                return;
            }

            if (IsLocalSystem)
            {
                Session.Log("Installation is started under LocalSystem account. Skipping launch of the ValleLin.exe");
                return;
            }

            // UILevel 2 is the Windows Installer no-UI level. Either it or SILENTMODE equal to "1"
            // counts as a silent install.
            if (Session["UILevel"] == @"2" ||
                Session["SILENTMODE"] == @"1")
            {
                Session.Log("Installation is started in silent mode. Skipping launch of the ValleLin.exe");
                return;
            }

            // Any non-empty value counts as an upgrade.
            if (!string.IsNullOrEmpty(Session["WIX_UPGRADE_DETECTED"]))
            {
                Session.Log("Upgrade detected. Skipping launch of the ValleLin.exe");
                return;
            }

            Process.Start(Path.Combine(_installDir, "ValleLin.exe"));
        }

        [CustomAction]
        public static ActionResult LaunchValleLin(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new LaunchValleLinCustomAction(session);
                ca.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create() =>
            new ManagedAction(LaunchValleLin, Return.ignore,
                When.After, Step.InstallFinalize, Condition.NOT_BeingRemoved, Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 6611,
                Execute = Execute.immediate,
                Impersonate = true,
                Id = nameof(LaunchValleLin)
            };
    }
}
