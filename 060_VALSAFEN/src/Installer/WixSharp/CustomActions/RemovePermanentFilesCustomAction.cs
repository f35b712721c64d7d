/*
 * Runs as a deferred, non-impersonated action before InstallFinalize under the
 * RemoveAndNotUpgradingProductCode condition. It deletes Uninstaller.exe, Operations.dll and
 * Operations.Logger.dll from the install folder given as properties[0]. It then deletes the folder
 * itself if no files are left in it.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class RemovePermanentFilesCustomAction : VALSAFENCustomAction
    {
        private string _installDir;

        protected string UninstallerPath => Path.Combine(_installDir, "Uninstaller.exe");

        public RemovePermanentFilesCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            // File.Delete is silent for a missing file but throws if the folder itself is gone or
            // a file is locked. That exception ends the action with Failure, and the later steps
            // are skipped.
            File.Delete(UninstallerPath);
            File.Delete(Path.Combine(_installDir, "Operations.dll"));
            File.Delete(Path.Combine(_installDir, "Operations.Logger.dll"));

            // Only top-level files are counted. A folder that still holds subfolders passes this
            // check, and the non-recursive Directory.Delete then throws.
            if (Directory.GetFiles(_installDir, "*").Length == 0)
            {
                Directory.Delete(_installDir);
            }
        }

        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = properties[0];
        }

        [CustomAction]
        public static ActionResult RemovePermanentFiles(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new RemovePermanentFilesCustomAction(session);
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
        
        public static new ManagedAction Create()
        {
            var action = new ManagedAction(RemovePermanentFiles, Return.ignore,
                    When.Before, Step.InstallFinalize, VALSAFENInstallConditions.RemoveAndNotUpgradingProductCode,
                    Sequence.InstallExecuteSequence)
                {
                    SequenceNumber = 6406,
                    Execute = Execute.deferred,
                    Impersonate = false,
                    Id = nameof(RemovePermanentFiles)
                };
            return action;
        }
    }
}
