/*
 * Writes AccountCreatorRunnerSettings.xml from the account-creation installer properties as an
 * immediate, non-impersonated action before InstallInitialize, and is skipped when REMOVE is
 * "ALL". When neither a username nor a username template is given, it falls back to Convert, which
 * carries the settings over from the 32-bit HKLM key SOFTWARE\VALSAFEN\AccountSettings. Either
 * path ends in AccountCreatorRunnerSettings.Save, and neither writes the file when both username
 * values are empty. The action takes no arguments, so ApplyProperties does nothing and every value
 * is read straight from the session.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class SaveAccountCreatorRunnerSettingsXmlCustomAction : VALSAFENCustomAction
    {
        public SaveAccountCreatorRunnerSettingsXmlCustomAction(Session session) : base(session)
        {
        }

        protected override void RunInternal()
        {
            // Username goes through TryDecryptOrGetValue and the three flags through ToBool. Every
            // other property is copied as the raw session string.
            var accountSettings = new AccountCreatorRunnerSettings
            {
                Username = Session["ACCUSERNAME"].TryDecryptOrGetValue(),
                CreationEntityId = Session["CREATIONENTITYID"],
                EmailTemplate = Session["EMAILTEMPLATE"],
                UsernameTemplate = Session["USERNAMETEMPLATE"],
                GenerationToken = Session["GENERATIONTOKEN"],
                PolicyId = Session["POLICYID"],
                AccountQuota = Session["ACCOUNTQUOTA"],
                SilentMode = Session["SILENTMODE"],
                OneUserPerDevice = Session["ONEUSERPERDEVICE"].ToBool(),
                DisableAutoLogin = Session["DISABLEAUTOLOGIN"].ToBool(),
                UseActiveWindowsUsers = Session["ACR_USEACTIVEWINDOWSUSERS"].ToBool()
            };

            // Session values take precedence. The registry is consulted only when both Username
            // and UsernameTemplate are empty, and in that case nothing from the session is saved.
            if (string.IsNullOrEmpty(accountSettings.Username) &&
                string.IsNullOrEmpty(accountSettings.UsernameTemplate))
            {
                Convert();
                return;
            }

            accountSettings.Save(Session);
        }

        private void Convert()
        {
            // Registry32 reads the 32-bit view, which on 64-bit Windows is the WOW6432Node branch.
            // Every key is disposed by the nested using blocks.
            using (var rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var valsafenKey = rootKey.OpenSubKey(@"SOFTWARE\VALSAFEN"))
                {
                    if (valsafenKey == null)
                    {
                        return;
                    }

                    // Conversion goes on only for an older install. "7.1.5" parses below 7.2 and
                    // goes on, while "7.2" or "7.10" (minor 10 > 2) returns. A value that does not
                    // parse, such as "abc", also goes on.
                    string version = valsafenKey.GetValue("Version").ToStringOrEmpty();
                    if (version != null && Version.TryParse(version, out var cVersion) && cVersion >= new Version(7, 2))
                    {
                        return;
                    }

                    // Opened again from the root, with the full path, rather than as a child of
                    // valsafenKey.
                    using (var accountSettingsKey = rootKey.OpenSubKey(@"SOFTWARE\VALSAFEN\AccountSettings"))
                    {
                        if (accountSettingsKey == null)
                        {
                            return;
                        }

                        var accountSettings = new AccountCreatorRunnerSettings
                        {
                            Username = accountSettingsKey.GetValue("Username").ToStringOrEmpty(),
                            UsernameTemplate = accountSettingsKey.GetValue("UsernameTemplate").ToStringOrEmpty()
                        };

                        // Same rule as RunInternal: with no username and no template in the
                        // registry there is nothing to convert and no file is written.
                        if (string.IsNullOrEmpty(accountSettings.Username) &&
                            string.IsNullOrEmpty(accountSettings.UsernameTemplate))
                        {
                            return;
                        }

                        // The remaining values are read only after the username check passes.
                        // UseActiveWindowsUsers is not read from the registry and stays false in
                        // the converted file.
                        accountSettings.CreationEntityId = accountSettingsKey.GetValue("CreationEntityId").ToStringOrEmpty();
                        accountSettings.EmailTemplate = accountSettingsKey.GetValue("EmailTemplate").ToStringOrEmpty();
                        accountSettings.GenerationToken = accountSettingsKey.GetValue("GenerationToken").ToStringOrEmpty();
                        accountSettings.PolicyId = accountSettingsKey.GetValue("PolicyId").ToStringOrEmpty();
                        accountSettings.AccountQuota = accountSettingsKey.GetValue("AccountQuota").ToStringOrEmpty();
                        accountSettings.SilentMode = accountSettingsKey.GetValue("SilentMode").ToStringOrEmpty();
                        accountSettings.OneUserPerDevice = accountSettingsKey.GetValue("OneUserPerDevice").ToBool();
                        accountSettings.DisableAutoLogin = accountSettingsKey.GetValue("DisableAutoLogin").ToBool();
                        accountSettings.Save(Session);
                    }
                }
            }
        }

        [CustomAction]
        public static ActionResult SaveAccountCreatorRunnerSettingsXml(Session session)
        {
            try
            {
                LogMethodStart(session);
                var ca = new SaveAccountCreatorRunnerSettingsXmlCustomAction(session);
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
            new ManagedAction(SaveAccountCreatorRunnerSettingsXml, Return.ignore,
                When.Before, Step.InstallInitialize, new Condition("NOT REMOVE=\"ALL\""), Sequence.InstallExecuteSequence)
            {
                Execute = Execute.immediate,
                Impersonate = false,
                Id = nameof(SaveAccountCreatorRunnerSettingsXml)
            };

        protected override void ApplyProperties(params string[] properties)
        {
        }
    }
}
