/*
 * Builds the complete MSI property table and assigns it to the project. The table holds fixed
 * defaults, values from the rebrand configuration, a registry-search property for the .NET 4
 * release number, and zero or False defaults for the account-creation fields. CompanyName and
 * HideRebootPrompt are added only when configured.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using WixSharp;
using VALSAFEN.Installer.WixSharp.Tools;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    public class PropertiesFiller : IProjectFiller
    {
        /// <summary>
        /// Names of the account-creation properties, defaulted at the end of Fill. They are all
        /// upper case, which in Windows Installer makes them public properties that can be set on
        /// the msiexec command line.
        /// </summary>
        public const string AcrAccountUserNameField = "ACCUSERNAME";
        public const string AcrCreationEntityIdField = "CREATIONENTITYID";
        public const string AcrEmailTemplateField = "EMAILTEMPLATE";
        public const string AcrUserNameTemplateField = "USERNAMETEMPLATE";
        public const string AcrGenerationTokenField = "GENERATIONTOKEN";
        public const string AcrPolicyIdField = "POLICYID";
        public const string AcrAccountQuotaField = "ACCOUNTQUOTA";
        public const string AcrSilentModeField = "SILENTMODE";
        public const string AcrOneUserPerDeviceField = "ONEUSERPERDEVICE";
        public const string AcrDisableAutoLoginField = "DISABLEAUTOLOGIN";
        public const string AcrUseActiveWindowsAccountField = "ACR_USEACTIVEWINDOWSUSERS";

        public void Fill(Project project)
        {
            // Notes on the derived values. IncludeDataTransferApp maps the flag to "1" or "0".
            // RebrandingLocale becomes "default" when the locale is null or empty.
            // NETFRAMEWORKBUILD is read from the Release value under the NDP\v4\Full key in HKLM,
            // falling back to "0". The exit-dialog text embeds the app name. The boolean account
            // fields hold the string "False" from false.ToString().
            var properties = new List<Property>
            {
                new Property("DiskPrompt", "[1]"),
                new Property("ISSupportPerUser", "1"),
                new Property("ISCHECKFORPRODUCTUPDATES", "1"),
                new Property("ApplicationUsers", "AllUsers"),
                new Property("AgreeToLicense", "No"),
                new Property("IsMaintenance", "Reinstall"),
                new Property("SetupType", "Typical"),
                new Property("_IsSetupTypeMin", "Typical"),
                new Property("Display_IsBitmapDlg", "1"),
                new Property("MSIUSEREALADMINDETECTION", "1"),
                new Property("ARPPRODUCTICON", "IconFile2_VALSAFENIco.ico"),
                new Property("DiskSerial", "1234-5678"),
                new Property("DWUSINTERVAL", "30"),
                new Property("InstallChoice", "AR"),
				new Property("INSTALLLEVEL", "200"),
                new Property("ISVROOT_PORT_NO", "0"),
                new Property("PIDTemplate", @"12345<###-%%%%%%%>@@@@@"),
                new Property("ReinstallModeText", "omus"),
                new Property("SHOWLAUNCHPROGRAM", "-1"),
                new Property("SHOWLAUNCHREADME", "0"),
                new Property("ARPURLINFOABOUT", RebrandConfiguration.I.ISUrlAbout),
                new Property("ARPHELPLINK", RebrandConfiguration.I.ISUrlHelp),
                new Property("LAUNCHPROGRAM", "1"),
                new Property("LAUNCHPROGRAMCOMPCODE", "{67998144-9116-462C-A5DF-F909FF083E96}"),
                new Property("RestartManagerOption", "CloseRestart"),
            
                new Property("ProviderId", RebrandConfiguration.I.ProviderId.IfNotNullOrEmpty("39")),

			    new Property("InstallLang_ukr", "No"),
			    new Property("InstallLang_fr", "Yes"),
			    new Property("IncludeDataTransferApp", RebrandConfiguration.I.IncludeDataTransferApp?"1":"0"),
			    new Property("IncludeEulaFile", RebrandConfiguration.I.IncludeEulaFile),
			    new Property("ShowFullEulaText", RebrandConfiguration.I.ShowFullEulaText_Local),
			    new Property("BEID", RebrandConfiguration.I.BEID),
                new Property("HideLicenceAgreement", RebrandConfiguration.I.HideLicenceAgreement_Local),
                new Property("EulaURL", RebrandConfiguration.I.ISUrlEula),
			    new Property("chkEULAAccepted", "1"),
			    new Property("IS_PREVENT_DOWNGRADE_EXIT", "##IDS_PREVENT_DOWNGRADE_EXIT##"),
                new Property("CMDLINEFORPROGRAMFILE", "-setup"),
			    new Property("REINSTALLMODE", "omus"),
			    new RegValueProperty("NETFRAMEWORKBUILD", RegistryHive.LocalMachine,
                                     @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", "0"),
                new Property("RebrandedAppName", RebrandConfiguration.I.RebrandedAppName),
                new Property("RebrandingLocale", string.IsNullOrEmpty(RebrandConfiguration.I.Locale) ?
                                                            "default" :
                                                            RebrandConfiguration.I.Locale),
                new Property("COMMANDLINELOCALE", "Empty"),
                new Property("DONOTLAUNCHVALLELIN", string.Empty),
                new Property("WIXUI_EXITDIALOGOPTIONALTEXT", "Your {0} application will now launch.".F(RebrandConfiguration.I.RebrandedAppName)),

                new Property(AcrCreationEntityIdField, "0"),
                new Property(AcrPolicyIdField, "0"),
                new Property(AcrAccountQuotaField, "0"),
                new Property(AcrOneUserPerDeviceField, false.ToString()),
                new Property(AcrDisableAutoLoginField, false.ToString()),
                new Property(AcrUseActiveWindowsAccountField, false.ToString()),
                new Property(AcrSilentModeField, "0"),
            };

            // When no company name is configured, the CompanyName property is left out entirely
            // rather than set to empty.
            if (!RebrandConfiguration.I.CompanyName.IsNullOrEmpty())
            {
                properties.Add(new Property("CompanyName", RebrandConfiguration.I.CompanyName));
            }

            if (RebrandConfiguration.I.HideRebootPrompt)
            {
                // Present only when the flag is set. The value is the fixed text
                // "hideRebootPrompt".
                properties.Add(new Property("HideRebootPrompt", "hideRebootPrompt"));
            }

            // Assignment replaces any properties set on the project earlier, so another filler
            // that sets properties must run after this one.
            project.Properties = properties.ToArray();
        }
    }
}
