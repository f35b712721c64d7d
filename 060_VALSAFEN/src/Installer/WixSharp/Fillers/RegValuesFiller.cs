/*
 * Defines HKLM registry values, each group under its own Feature nested in the project's
 * DefaultFeature. Entries under the Run key start AccountCreatorRunner, sosuploadagent with
 * -showui, and SMessaging at user logon. Entries under SOFTWARE\VALSAFEN record the version,
 * install folder, installer type and BEID. Bracketed values such as [INSTALLDIR], [ProductVersion]
 * and [BEID] are Windows Installer formatted references, resolved at install time.
 */
using WixSharp;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    public class RegValuesFiller : IProjectFiller
    {
        public void Fill(Project project)
        {
            var values = new List<RegValue>();

            Feature accountCreatorFeature = new Feature("VALSAFEN_REG_CREATE_ACCOUNT");
            // The quotes around the executable path keep the Run entry valid when the install
            // folder contains spaces.
            values.Add(new RegValue(accountCreatorFeature,
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                    "VALSAFEN_REG_ACCOUNT_CREATION_RUNNER", "\"[INSTALLDIR]AccountCreatorRunner.exe\"")
            {
                Name = "AccountCreatorRunner"
            });

            var versionFeature = new Feature("VALSAFEN_REG_VERSION");
            values.Add(new RegValue(versionFeature, RegistryHive.LocalMachine, @"SOFTWARE\VALSAFEN", "Version", "[ProductVersion]"));
            values.Add(new RegValue(versionFeature, RegistryHive.LocalMachine, @"SOFTWARE\VALSAFEN", "InstallDir", "[INSTALLDIR]"));
            values.Add(new RegValue(versionFeature, RegistryHive.LocalMachine, @"SOFTWARE\VALSAFEN", "InstallerType", "WIX"));

            var brandedEntityIdFeature = new Feature("VALSAFEN_REG_BRANDEDENTITYID");
            values.Add(new RegValue(brandedEntityIdFeature, RegistryHive.LocalMachine, @"SOFTWARE\VALSAFEN", "BrandedEntityID", "[BEID]"));

            var torneVoUiFeature = new Feature("VALSAFEN_REG_SOSUAUI");
            values.Add(new RegValue(torneVoUiFeature, RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                "SOSUAUI", "\"[INSTALLDIR]sosuploadagent.exe\" -showui"));

            var messagingFeature = new Feature("VALSAFEN_REG_MESSAGING");
            values.Add(new RegValue(messagingFeature, RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                "SMessaging", "\"[INSTALLDIR]SMessaging.exe\""));

            // Assignment replaces any registry values set on the project before.
            project.RegValues = values.ToArray();

            // Nesting each feature under DefaultFeature installs these values together with the
            // default feature.
            project.DefaultFeature.Add(accountCreatorFeature);
            project.DefaultFeature.Add(versionFeature);
            project.DefaultFeature.Add(brandedEntityIdFeature);
            project.DefaultFeature.Add(torneVoUiFeature);
            project.DefaultFeature.Add(messagingFeature);
        }
    }
}
