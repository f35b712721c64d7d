/*
 * Default branding used when no rebranding applies. Every member returns null except the report
 * sender, which returns a fixed address, so RebrandingHolder falls back to settings and embedded
 * files.
 */
namespace VALSAFEN.Client.Core.Settings.Rebranding
{

    public class VALSAFENRebranding : IRebranding
    {
        public string EmailReportsSender()
        {
            return "reports@backup-brand.example";
        }

		public string ProductName()
        {
            return null;
        }

        public string UpgradeUrl()
        {
            return null;
        }

        public string MyAccountUrl()
        {
            return null;
        }

        public MetaImage Logo()
        {
            return null;
        }

        public MetaImage SuccessFooter() { return null; }

        public MetaImage FailedFooter() { return null; }

        public MetaImage HomePageBanner() { return null; }

        /// <summary>
        /// RebrandingHolder reads ApplicationIconPath for the icon, not this method.
        /// </summary>
        public string DesktopIconPath()
        {
            return null;
        }

        public string ContactUrl()
        {
            return null;
        }

        public string LogoUrl()
        {
            return null;
        }

        public string OnlineBackupManagerUrl()
        {
            return null;
        }

        public string ApplicationIconPath()
        {
			return null;
		}
    }
}
