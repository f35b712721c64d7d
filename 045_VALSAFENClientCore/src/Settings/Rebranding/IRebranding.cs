/*
 * Branding assets: logo, footer and home banner images, plus the product name, the email report
 * sender, icon paths, and the upgrade, account, contact, logo and backup manager URLs.
 */
namespace VALSAFEN.Client.Core.Settings.Rebranding
{
    public interface IRebranding
    {
        MetaImage Logo();

        MetaImage SuccessFooter();

        MetaImage FailedFooter();

        MetaImage HomePageBanner();

        string EmailReportsSender();

        string ProductName();

        string UpgradeUrl();

        string MyAccountUrl();

        string DesktopIconPath();

        string ContactUrl();

        string LogoUrl();

        string OnlineBackupManagerUrl();
        
        string ApplicationIconPath();
    }
}
