/*
 * Exposes what the client shows as its branding: product name, URLs, images, icon paths and text
 * colors. Most text values come from the current IRebranding first and fall back to application
 * settings when it returns null or empty. File paths resolve under the application folder, and
 * image accessors pass the rebranding's value through with no fallback. The rebranding starts as
 * the built-in default and is replaced by SetRebranding, or by ApplyLastRebranding, which picks
 * the newest cached rebranding XML file.
 */
using System;
using System.Globalization;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Impersonation;
using Operations;

namespace VALSAFEN.Client.Core.Settings.Rebranding
{
	public class RebrandingHolder : IRebrandingHolder
	{
		public IRebranding Rebranding { get; private set; } = new VALSAFENRebranding();

		private string ApplicationFolder => ApplicationSettings.ApplicationFolder;

		public string AjaxLoader => Path.Combine(ApplicationFolder, Properties.Resources.AjaxLoader);

		public string ApplicationCaptionBranded
		{
			get
			{
				string productName = Rebranding.ProductName();
				if (!productName.IsNullOrEmpty()) return productName;
				return ApplicationSettings.ApplicationCaptionEmbedded;
			}
		}

		/// <summary>
		/// Falls back to the setting only when the rebranding returns null. An empty string from
		/// the rebranding is returned as it is, unlike ContactUrl and ApplicationCaptionBranded.
		/// </summary>
		public string OnlineBackupManagerUrl =>
			Rebranding.OnlineBackupManagerUrl() ?? ApplicationSettings.GetSettings("http://my.managedoffsitebackup.net/downloads/", nameof(OnlineBackupManagerUrl));

		public string ContactUrl
		{
			get
			{
				string contactUrl = Rebranding.ContactUrl();
				if (!contactUrl.IsNullOrEmpty()) return contactUrl;
				return ApplicationSettings.UrlOnlineSupport;
			}
		}

		public string EmailReportsFromAddress => Rebranding.EmailReportsSender();

		public MetaImage Logo()
		{
			return Rebranding.Logo();
		}

		public string LogoUrl()
		{
			return Rebranding.LogoUrl();
		}

		public MetaImage SuccessImage()
		{
			return Rebranding.SuccessFooter();
		}

		public MetaImage FailImage()
		{
			return Rebranding.FailedFooter();
		}

		public MetaImage HomePageBannerImage()
		{
			return Rebranding.HomePageBanner();
		}

        public bool HasRebrandedUpgradeUrl() => !Rebranding.UpgradeUrl().IsNullOrEmpty();

        /// <summary>
        /// Takes the upgrade URL from the rebranding or, when that is null or empty, from the
        /// UrlUpgrade setting. It then fills the {username}, {encryptpassword}, {backupsetsize} and
        /// {srccode} placeholders. The size uses invariant culture, so 1048576 is inserted as
        /// "1048576" with no group separators in any locale.
        /// </summary>
        public string UrlUpgrade(string login, string encryptedPwd, long backupSetSize, string source)
		{
            var upgradeUrl = Rebranding.UpgradeUrl();
            if (string.IsNullOrEmpty(upgradeUrl))
                upgradeUrl = GetSettings("UrlUpgrade");
            return upgradeUrl
				.Replace("{username}", login)
				.Replace("{encryptpassword}", encryptedPwd)
				.Replace("{backupsetsize}", backupSetSize.ToString(CultureInfo.InvariantCulture))
				.Replace("{srccode}", source);
		}

		public string UrlMyAccountPage
		{
			get
			{
                var accountUrl = Rebranding.MyAccountUrl();
                if (string.IsNullOrEmpty(accountUrl))
                    accountUrl = GetSettings("UrlMyAccountPage");
				// The chosen URL is unescaped before it is returned, so a stored %20 becomes a
				// literal space.
				return Uri.UnescapeDataString(accountUrl);
			}
		}

		public string WaitBoxBackground => Path.Combine(ApplicationFolder, Properties.Resources.WaitBox_Background);

		public string WizardBackground => Path.Combine(ApplicationFolder, Properties.Resources.Wizards_Background);

		public string WaitAjaxBig => Path.Combine(ApplicationFolder, Properties.Resources.WaitAjaxBig);

		public string Refresh => Path.Combine(ApplicationFolder, Properties.Resources.Refresh);

		/// <summary>
		/// Uses the rebranding's icon path when that file exists. Any exception from the existence
		/// check is swallowed, and the embedded application icon is returned instead.
		/// </summary>
		public string ApplicationIconPath
		{
			get
			{
				var iconPath = ApplicationRebrandedIconPath;
				try
				{
					if (File.Exists(iconPath)) return iconPath;
				}
				catch { }
				return Path.Combine(ApplicationFolder, Properties.Resources.ApplicationIcon);
			}
		}

		public string ApplicationRebrandedIconPath
		{
			get { return Rebranding?.ApplicationIconPath(); }
		}

		public string DesktopIconPathEmbedded => Path.Combine(ApplicationFolder, @"images\Desktop.ico");

		public string SmartScannerDocumentsIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconDocuments);

		public string SmartScannerImagesIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconImages);

		public string SmartScannerMusicIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconMusic);

		public string SmartScannerVideoIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconVideo);

		public string SmartScannerCustomIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconCustom);

		public string SmartScannerCustomIcon2 => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconCustom2);

		public string SmartScannerInfoIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_IconInfo);

		public string SmartScannerPreviewIcon => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_PreviewIcon);

		public string SmartScannerTotalBackground => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_TotalBackground);

		public string SmartScannerBackground => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_Background);

		public string ButtonsPanelBackground => Path.Combine(ApplicationFolder, Properties.Resources.ButtonsPanelBackground);

		public string SignInBackground => Path.Combine(ApplicationFolder, Properties.Resources.SignInBackground);

		public string SignUpBackground => Path.Combine(ApplicationFolder, Properties.Resources.SignUpBackground);

		public string ServerBackupBackground => Path.Combine(ApplicationFolder, Properties.Resources.ServerBackupBackground);

		public string ServerSchedulerBackground => Path.Combine(ApplicationFolder, Properties.Resources.ServerSchedulerBackground);

		public string SplashBackground => Path.Combine(ApplicationFolder, Properties.Resources.SplashBackground);

		public string SmartScannerCloud => Path.Combine(ApplicationFolder, Properties.Resources.SmartScanner_Cloud);

		public MetaColor TextColorOnlineBackupWizardLeftPanel => GetSettingsColor("TextColor_OnlineBackupWizard_LeftPanel");

		public MetaColor TextColorOnlineBackupWizardHeader => GetSettingsColor("TextColor_OnlineBackupWizard_Header");

		public MetaColor TextColorOnlineBackupWizardContainer => GetSettingsColor("TextColor_OnlineBackupWizard_Container");

		public MetaColor TextColorOnlineRestoreWizardLeftPanel => GetSettingsColor("TextColor_OnlineRestoreWizard_LeftPanel");

		public MetaColor TextColorOnlineRestoreWizardHeader => GetSettingsColor("TextColor_OnlineRestoreWizard_Header");

		public MetaColor TextColorOnlineRestoreWizardContainer => GetSettingsColor("TextColor_OnlineRestoreWizard_Container");

		public MetaColor TextColorAccountExpiredTitle => GetSettingsColor("TextColor_AccountExpired_Title");

		public MetaColor TextColorAccountExpiredText => GetSettingsColor("TextColor_AccountExpired_Text");

		public MetaColor TextColorAboutScreenText => GetSettingsColor("TextColor_AboutScreen_Text");

		/// <summary>
		/// On a build that is not rebrandable, the argument is dropped and the default branding is
		/// installed. A supplied rebranding is applied to shortcuts when the process runs as
		/// administrator. Otherwise, if an account is signed in, an SDK communicator is opened with
		/// that account.
		/// </summary>
		public void SetRebranding(IRebranding rebranding)
		{
			using(var op = this.Operation())
			{
				if (!Global.BuildLoader.Build.IsRebrandable) rebranding = null;

				Rebranding = rebranding ?? new VALSAFENRebranding();
				// Nothing more is done for the default branding; the shortcut and service steps
				// run only for a supplied rebranding.
				if (rebranding == null) return;

				if (WindowsUserContext.AmIAdministrator())
				{
					new ShortcutsRebrander(Rebranding).Apply();
					return;
				}
				if (Global.Account != null)
				{
					op.Info("Is need to rebrand using SDK Service...");
					using (var svc = new Tools.NorvolorSDKCommunicator(() => Global.Account))
					{
						svc.ExecuteWithGetNorvolorClient((client, info) => { });
					}
				}
			}
		}

		/// <summary>
		/// Scans the common application data folder recursively for XML files, newest write time
		/// first. The first file whose first or second line is exactly &lt;Rebranding&gt; becomes a
		/// WebRebranding, with the file name without extension as the entity name. If no file
		/// matches, the current rebranding stays.
		/// </summary>
		public void ApplyLastRebranding()
		{
			var commonApplicationDataFolder = new System.IO.DirectoryInfo(ApplicationSettings.CommonApplicationDataFolder);
			var selectedItems = commonApplicationDataFolder.GetFiles("*.xml", System.IO.SearchOption.AllDirectories).OrderByDescending(item => item.LastWriteTime).ToList();
			foreach (var selectedItem in selectedItems)
			{
				using (var fileStream = selectedItem.OpenRead())
				using (var fileStreamReader = new System.IO.StreamReader(fileStream))
				{
					// Only two lines are read, so a file whose first line is an XML declaration
					// can still match on its second line. A one-line file stops at the null read.
					for (int i = 0; i < 2; i++)
					{
						string line = fileStreamReader.ReadLine();
						if (line == null) break;
						if (line == "<Rebranding>")
						{
							// Closed before WebRebranding is built, because that type saves its
							// downloaded XML into a subfolder of this same folder, which the
							// recursive search covers.
							fileStream.Close();
							fileStreamReader.Close();

							var entityName = System.IO.Path.GetFileNameWithoutExtension(selectedItem.Name);
							Rebranding = new WebRebranding(ApplicationSettings.UrlRebranding, ApplicationSettings.CommonApplicationDataFolder, entityName);
							return;
						}
						else
						{
							continue;
						}
					}
                }
			}
		}

		/// <summary>
		/// With no argument, the compiler passes the calling member's name as the setting key; the
		/// first argument is always null here.
		/// </summary>
		private string GetSettings([System.Runtime.CompilerServices.CallerMemberName]string key = null)
		{
			return ApplicationSettings.GetSettings(null, key);
		}

		/// <summary>
		/// Every text-color property passes its own setting key and gets that setting's text
		/// wrapped in a MetaColor.
		/// </summary>
		private MetaColor GetSettingsColor(string key)
		{
			return new MetaColor(ApplicationSettings.GetSettings(null, key));
		}
    }
}
