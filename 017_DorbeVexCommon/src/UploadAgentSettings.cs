/*
 * Holds a serializable snapshot of upload-agent settings. Every property is copied once from
 * AppSettings in the constructor and can then be changed independently. Afterwards the object
 * never reads AppSettings again, so the copies carry values rather than live lookups. A few
 * properties take a different name from their source setting.
 */
using System;
using System.Xml.Serialization;

namespace DorbeVex.Common
{
	[Serializable]
	public class UploadAgentSettings : IUploadAgentSettings
	{
		/// <summary>
		/// Values are captured at construction, so a later change in AppSettings does not reach an
		/// existing instance.
		/// </summary>
		public UploadAgentSettings()
		{
			TetherMode = AppSettings.TetherMode;
			VendorIDProductID = AppSettings.VendorIDProductID;
			UseFreeCap = AppSettings.UseFreeCap;
			UseSoapAndXfileSettings = AppSettings.UseSoapAndXfileSettings;
			SchedProgressPicture = AppSettings.SchedProgressPicture;
			MessageScreenPicture = AppSettings.MessageScreenPicture;
			TORNEVOUseDotNetCopySystem = AppSettings.TORNEVOUseDotNetCopySystem;
			ReportsEmailDomain = AppSettings.ReportsEmailDomain;
			LocalisationDebuggingOn = AppSettings.LocalisationDebuggingOn;
			TORNEVOLocalizedMode = AppSettings.TORNEVOLocalizedMode;
			// These size thresholds are held as double values in kilobytes, matching the InKB
			// naming of their AppSettings sources.
			TORNEVOPmuSizeOfFileToIgnoreInKB = AppSettings.TORNEVOPmuSizeOfFileToIgnoreInKB;
			TORNEVOTransferPortionSize = AppSettings.TORNEVOTransferPortionSize;
			SOSUAGUIDisablePauseButton = AppSettings.SOSUAGUIDisablePauseButton;
			TORNEVOEmailAddressForVerboseLogs = AppSettings.TORNEVOEmailAddressForVerboseLogs;
			TORNEVODebug2On = AppSettings.TORNEVODebug2On;
			TORNEVOTransferMaxPortionSize = AppSettings.TORNEVOTransferMaxPortionSize;
			UrlWSProtect = AppSettings.UrlWSProtect;
			TORNEVOUseConfigUrl = AppSettings.TORNEVOUseConfigUrl;
			TORNEVOLargeFileThresholdInKB = AppSettings.TORNEVOLargeFileThresholdInKB;
			ApplicationName = AppSettings.ApplicationName;
			ApplicationCaption = AppSettings.ApplicationCaption;
			// The source setting is named ImagePath, while this property is ImagesPath.
			ImagesPath = AppSettings.ImagePath;
			StandardIcon = AppSettings.StandardIcon;
			// The TORNEVO prefix of the source setting is dropped on this property.
			IntelliCacheThresholdInKB = AppSettings.TORNEVOIntelliCacheThresholdInKB;
			TrayIconBlue = AppSettings.TrayIconBlue;
			TrayIconGrey = AppSettings.TrayIconGrey;
			TrayIconNoBold = AppSettings.TrayIconNoBold;
			PMUDialogueIcon = AppSettings.PMUDialogueIcon;
			// The names differ here: UrlWSUserService becomes UrlWsUserService, and UrlUpgrade
			// becomes UpgradeUrl.
			UrlWsUserService = AppSettings.UrlWSUserService;
			UpgradeUrl = AppSettings.UrlUpgrade;
		}

		#region IUploadAgentSettings Members

		/// <summary>
		/// The auto-properties are public read/write, so the snapshot can be overridden after
		/// construction without touching AppSettings.
		/// </summary>
		public bool TetherMode { get; set; }
		public string VendorIDProductID { get; set; }
		public bool UseFreeCap { get; set; }
		public bool UseSoapAndXfileSettings { get; set; }
		public string SchedProgressPicture { get; set; }
		public string MessageScreenPicture { get; set; }
		public bool TORNEVOUseDotNetCopySystem { get; set; }
		public string ReportsEmailDomain { get; set; }
		public bool LocalisationDebuggingOn { get; set; }
		public bool TORNEVOLocalizedMode { get; set; }
		public double TORNEVOPmuSizeOfFileToIgnoreInKB { get; set; }
		public double TORNEVOTransferPortionSize { get; set; }
		public bool SOSUAGUIDisablePauseButton { get; set; }
		public string TORNEVOEmailAddressForVerboseLogs { get; set; }
		public bool TORNEVODebug2On { get; set; }
		public double TORNEVOTransferMaxPortionSize { get; set; }
		public string UrlWSProtect { get; set; }
		public bool TORNEVOUseConfigUrl { get; set; }
		public double TORNEVOLargeFileThresholdInKB { get; set; }
		public string ApplicationName { get; set; }
		public string ApplicationCaption { get; set; }
		public string ImagesPath { get; set; }
		public string StandardIcon { get; set; }
		public double IntelliCacheThresholdInKB { get; set; }
		public string TrayIconBlue { get; set; }
		public string TrayIconGrey { get; set; }
		public string TrayIconNoBold { get; set; }
		public string PMUDialogueIcon { get; set; }
		public string UrlWsUserService { get; set; }
		public string UpgradeUrl { get; set; }
		#endregion
	}
}
