namespace DorbeVex.Common
{
	/// <summary>
	/// The settings that the upload agent takes from UploadAgentSettings.
	/// </summary>
	public interface IUploadAgentSettings
	{
		bool TetherMode { get; set; }
		string VendorIDProductID { get; set; }
		bool UseFreeCap { get; set; }
		bool UseSoapAndXfileSettings { get; set; }
		string SchedProgressPicture { get; set; }
		string MessageScreenPicture { get; set; }
		bool TORNEVOUseDotNetCopySystem { get; set; }
		string ReportsEmailDomain { get; set; }
		bool LocalisationDebuggingOn { get; set; }
		bool TORNEVOLocalizedMode { get; set; }
		double TORNEVOPmuSizeOfFileToIgnoreInKB { get; set; }
		double TORNEVOTransferPortionSize { get; set; }
		bool SOSUAGUIDisablePauseButton { get; set; }
		string TORNEVOEmailAddressForVerboseLogs { get; set; }
		double TORNEVOTransferMaxPortionSize { get; set; }
		string UrlWSProtect { get; set; }
		bool TORNEVOUseConfigUrl { get; set; }
		double TORNEVOLargeFileThresholdInKB { get; set; }
		string ApplicationName { get; set; }
		string ApplicationCaption { get; set; }
		string ImagesPath { get; set; }
		string StandardIcon { get; set; }
		double IntelliCacheThresholdInKB { get; set; }
		string TrayIconBlue { get; set; }
		string TrayIconGrey { get; set; }
		string TrayIconNoBold { get; set; }
		string PMUDialogueIcon { get; set; }
		string UrlWsUserService { get; set; }
		string UpgradeUrl { get; set; }
	}
}
