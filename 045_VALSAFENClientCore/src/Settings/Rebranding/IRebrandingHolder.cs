namespace VALSAFEN.Client.Core.Settings.Rebranding
{
	/// <summary>
	/// The active branding as the programs read it through Global.RebrandingHolder (read off RebrandingHolder).
	/// </summary>
	public interface IRebrandingHolder
	{
		string ApplicationCaptionBranded { get; }

		string ApplicationRebrandedIconPath { get; }

		string DesktopIconPathEmbedded { get; }

		string EmailReportsFromAddress { get; }

		string ContactUrl { get; }

		string UrlMyAccountPage { get; }

		string OnlineBackupManagerUrl { get; }

		bool HasRebrandedUpgradeUrl();

		string UrlUpgrade(string login, string encryptedPwd, long backupSetSize, string source);

		MetaImage Logo();

		string LogoUrl();

		MetaImage HomePageBannerImage();

		MetaImage SuccessImage();

		MetaImage FailImage();

		void SetRebranding(IRebranding rebranding);

		void ApplyLastRebranding();
	}
}
