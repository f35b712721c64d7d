/*
 * Puts the backed-up old config files back during an upgrade by calling
 * OldConfigsProtector.Restore on the install folder given as properties[0]. It runs deferred and
 * non-impersonated after RemoveOldConfigs, so the originals are gone and each .protected copy is
 * renamed back. If it ran before the removal, Restore would delete the backups because the
 * originals still exist, and the removal would then leave no config files.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class RestoreOldConfigsCustomAction : VALSAFENCustomAction
    {
        private string _installDir;

        public RestoreOldConfigsCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            OldConfigsProtector.Restore(_installDir, Session);
        }

        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = properties[0];
        }

        [CustomAction]
        public static ActionResult RestoreOldConfigs(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new RestoreOldConfigsCustomAction(session);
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
            var action = new ManagedAction(
                RestoreOldConfigs,
                Return.ignore,
                When.Before,
                Step.InstallInitialize,
                VALSAFENInstallConditions.UpgradeNotRemove,
                Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 5887,
                Execute = Execute.deferred,
                Impersonate = false,
                Id = nameof(RestoreOldConfigs)
            };
            return action;
        }
    }
}
