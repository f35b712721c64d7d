/*
 * Settings for the generic, rebrandable build: it is always authorized to run, never delays,
 * offers all five backup types, and allows upgrading only when a rebranded upgrade URL exists.
 */
using VALSAFEN.Client.Core.AppServices;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using DorbeVex.ObraLio.Contracts;
using System;

namespace VALSAFEN.Build.Generic
{
    public class GenericBuild : Client.Core.Settings.Build
    {
        public override bool IsRebrandable => true;
        public override string WizardHomeAppCaption(Client.Core.AccountManagement.User.Account account = null)
        {
            return RebrandingHolder.ApplicationCaptionBranded;
        }

        public override bool CanDelay => false;
        public override bool AuthorizedToRun => true;
        public override bool CanUpgrade => RebrandingHolder.HasRebrandedUpgradeUrl();

        /// <summary>
        /// Puts the login and the encrypted password into every occurrence of their placeholders in
        /// the branded My Account URL. A URL without those placeholders is returned unchanged.
        /// </summary>
        public override string GetAccountExpiredLink(Credentials credentials)
        {
            return RebrandingHolder.UrlMyAccountPage
                .Replace(PlaceHolderLogin, credentials.Login)
                .Replace(PlaceHolderPassword, new WebCryptoService(WS.Binding).EncryptString(credentials.Password));
        }

        public override BackupType AvailableBackupTypes => BackupType.Quick | BackupType.Standard | BackupType.Complete | BackupType.Safety | BackupType.Business;
    }
}
