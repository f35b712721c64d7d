/*
 * Sets major-upgrade rules. Older versions are removed after InstallInitialize, reinstalling the
 * same version is not an upgrade, and downgrades stop setup with the given message.
 */
using WixSharp;

namespace VALSAFEN.Installer.WixSharp.Fillers
{
    public class UpdateStrategyFiller : IProjectFiller
    {
        public void Fill(Project project)
        {
            project.MajorUpgrade = new MajorUpgrade
                {
                    AllowSameVersionUpgrades = false,
                    Schedule = UpgradeSchedule.afterInstallInitialize,
                    DowngradeErrorMessage = "A later version of [ProductName] is already installed. Setup will now exit.",
                    AllowDowngrades = false
                };
        }
    }
}
