/*
 * Runs Uninstaller.exe from the install folder during a full removal that is not part of an
 * upgrade. It then retries deleting any files that the uninstaller reports it could not delete.
 * Three CustomActionData values arrive in order: install folder, company name and a reboot-prompt
 * flag, and all three are passed as command-line arguments. The child's standard output is read to
 * the end before waiting for exit. Each "Cannot delete: " line becomes a path for File.Delete; a
 * failed delete is logged and the loop continues.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class UninstallerCustomAction : VALSAFENCustomAction
    {
        private string _installDir;
        private string _companyName;
        private string _hideRebootPrompt;

        /// <summary>
        /// Depends on _installDir, so it is valid only after ApplyProperties has run.
        /// </summary>
        protected string UninstallerPath => Path.Combine(_installDir, "Uninstaller.exe");

        public UninstallerCustomAction(Session session)
            : base(session)
        { }

        protected override void RunInternal()
        {
            // The folder and company name are quoted so that spaces survive, while the flag is
            // passed bare. For example, C:\App, My Co and 1 give "C:\App" "My Co" 1.
            var process = new Process
                          {
                              StartInfo =
                              {
                                  UseShellExecute = false,
                                  CreateNoWindow = true,
                                  ErrorDialog = false,
                                  WorkingDirectory = _installDir,
                                  FileName = UninstallerPath,
                                  Arguments = $"\"{_installDir}\" \"{_companyName}\" {_hideRebootPrompt}",
                                  RedirectStandardOutput = true
                              },
                              EnableRaisingEvents = true
                          };

            process.Start();

            var lines = new List<string>();

            // Reading all output before WaitForExit keeps the child from blocking on a full output
            // pipe.
            while (!process.StandardOutput.EndOfStream)
            {
                var line = process.StandardOutput.ReadLine();
                lines.Add(line);
            }

            process.WaitForExit();

            foreach (var line in lines)
            {
                if (!line.StartsWith("Cannot delete: "))
                    continue;

                // "Cannot delete: C:\App\x.dll" yields C:\App\x.dll. File.Delete does nothing when
                // the file is already gone.
                var filePath = line.Substring("Cannot delete: ".Length);

                try
                {
                    System.IO.File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    var exception = new Exception("Cannot delete component: " + filePath + " with " + ex.Message, ex);
                    // The error is only logged, so one undeletable file neither stops the
                    // remaining deletes nor fails the action.
                    this.LogMethodError(exception);
                }
            }
        }

        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = properties[0];
            _companyName = properties[1];
            _hideRebootPrompt = properties[2];
        }

        [CustomAction]
        public static ActionResult Uninstaller(Session session)
        {
            try
            {
                LogMethodStart(session);
                var action = new UninstallerCustomAction(session);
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
            // Deferred without impersonation, so the uninstaller and the deletes run with the
            // installer's system rights. RemoveAndNotUpgradingProductCode skips it when an upgrade
            // removes the old version.
            return new ManagedAction(
                Uninstaller,
                Return.ignore,
                When.Before,
                Step.InstallFinalize,
                VALSAFENInstallConditions.RemoveAndNotUpgradingProductCode,
                Sequence.InstallExecuteSequence)
                       {
                           SequenceNumber = 6404,
                           Execute = Execute.deferred,
                           Impersonate = false,
                           Id = "Uninstaller"
                       };
        }
    }
}
