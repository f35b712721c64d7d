/*
 * Deletes the three old config files from the install folder given as properties[0] during an
 * upgrade. RestoreOldConfigs then finds them missing and renames the .protected copies into their
 * place.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class RemoveOldConfigsCustomAction : VALSAFENCustomAction
    {
        private string _installDir;

        public RemoveOldConfigsCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            // OldConfigsProtector.Remove catches its own per-file errors, and File.Delete does not
            // fail on a file that is already gone.
            ExecuteMethod(() => { OldConfigsProtector.Remove(_installDir, Session); });
        }

        protected override void ApplyProperties(params string[] properties)
        {
            // An empty properties array throws on properties[0], so LogMethodDone is skipped and
            // the entry point returns Failure.
            LogMethodStart();
            _installDir = properties[0];
            LogMethodDone();
        }

        [CustomAction]
        public static ActionResult RemoveOldConfigs(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new RemoveOldConfigsCustomAction(session);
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

        /// <summary>
        /// Deferred with sequence number 5885, placed before Restore (5887) in the sequence table.
        /// </summary>
        public static new ManagedAction Create()
        {
            var action = new ManagedAction(RemoveOldConfigs, Return.ignore,
                When.Before, Step.InstallInitialize, VALSAFENInstallConditions.UpgradeNotRemove, Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 5885,
                Execute = Execute.deferred,
                Impersonate = false,
                Id = nameof(RemoveOldConfigs)
            };
            return action;
        }
    }
}
