/*
 * Holds build-wide feature switches and branding values as static properties. Most are
 * expression-bodied and return constants, so they cannot change at run time. Five have get and
 * set: SkipScannerStep, HideChangeAccountType, ShowPhoneOnSignUp,
 * SwitchOffVellaDorSdkAuthorization and UseExternalLibraryCommunicator. Those start false and can
 * be set by other code. ShowLogInAutomatically also supplies the default AutoLogin value in
 * ConfigData's constructor.
 */
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Settings
{
    public static class BuildSettings
    {
        public static bool FirstRunSignUp => true;
        /// <summary>
        /// This is an HTML-style hex color string, and HomePageTabHeaderTextColor uses the same
        /// form.
        /// </summary>
        public static string BackupReportHeaderColor => "#a49f8c";
        public static string CompanyName => "";
        public static string ProductLandingPage => "";
        public static string CustomVersion => "";
        public static bool TrayUIEnabled => true;
        public static bool LocalBackupEnabled => true;
        public static bool ShowGoToWebPortal => true;
        public static bool ShowLogout => true;
        public static bool ShowClassicView => true;
        public static bool ShowSupportLink => true;
        public static bool ShowLogoInWizardHeader => true;
        public static bool ShowTextInWizardHeader => true;
        public static bool BackupReportsEnabled => true;
        public static bool ShowLogInAutomatically => true;
        public static bool ShowForgotPassword => true;
        public static bool PollRemotePolicy => true;
        public static bool ShowChangePassword => true;
        public static bool UseMessaging => true;
        public static bool IsPmu => false;
        /// <summary>
        /// Unlike the constant switches around it, this one is an auto-property that starts false
        /// and can be assigned at run time.
        /// </summary>
        public static bool SkipScannerStep { get; set; }
        public static string HomePageTabHeaderTextColor => "#537580";
        public static bool LoginAsAdminAllowed => true;
        public static bool ReduceFlickering => true;
        public static string WindowsServiceNameForMessages => "Offsite Online Backup Service";
        public static bool HideChangeAccountType { get; set; }
        public static bool ShowPhoneOnSignUp { get; set; }
        public static bool HideUpdateNotifierPopup => false;
        public static bool PollAdvRemoteSettings => false;
        public static bool AllowIgnorePolicy => false;
        public static bool HideCreateUltrasafeAccont => false;
        public static bool SwitchOffVellaDorSdkAuthorization { get; set; }
        public static bool HideAccountSize => false;
        public static string ProviderId => "";
        public static bool CheckIfBackupAllowedThroughSDK => false;
        public static bool CheckIfFileInfectedThroughSDK => false;
        public static bool UseExternalLibraryCommunicator { get; set; }
    }
}
