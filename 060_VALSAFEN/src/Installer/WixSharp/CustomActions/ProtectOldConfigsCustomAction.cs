/*
 * Backs up the old config files in the install folder before an upgrade by calling
 * OldConfigsProtector.Protect. The folder comes from the INSTALLDIR session property, which
 * LoadProperties reads and ApplyProperties stores.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class ProtectOldConfigsCustomAction : VALSAFENCustomAction
    {
        private string _installDir;

        public ProtectOldConfigsCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            OldConfigsProtector.Protect(_installDir, Session);
        }

        /// <summary>
        /// Entry point called by Windows Installer. Any exception from Run is logged and turned
        /// into Failure, which the Return.ignore setting in Create keeps from stopping the install.
        /// </summary>
        [CustomAction]
        public static ActionResult ProtectOldConfigs(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new ProtectOldConfigsCustomAction(session);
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
        /// Passes INSTALLDIR as the single argument, which ApplyProperties takes as properties[0].
        /// </summary>
        protected override void LoadProperties()
        {
            ApplyProperties(Session["INSTALLDIR"]);
        }

        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = properties[0];
        }

        /// <summary>
        /// This runs immediately and not impersonated, with sequence number 506, ahead of the
        /// Remove (5885) and Restore (5887) actions. Backups must exist before either of those
        /// runs.
        /// </summary>
        public static new ManagedAction Create()
        {
            var action = new ManagedAction(ProtectOldConfigs, Return.ignore, When.Before,
                Step.InstallInitialize, VALSAFENInstallConditions.UpgradeNotRemove, Sequence.InstallExecuteSequence)
            {
                SequenceNumber = 506,
                Execute = Execute.immediate,
                Impersonate = false,
                Id = nameof(ProtectOldConfigs)
            };
            return action;
        }
    }
}
