using System.IO;
using System.Xml.Serialization;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp
{
	/// <summary>
	/// With an empty namespace and no element name given, the root element must be
	/// RebrandConfiguration with no XML namespace.
	/// </summary>
	[XmlType(AnonymousType = true)]
	[XmlRoot(Namespace = "", IsNullable = false)]
	public class RebrandConfiguration
	{
		/// <summary>
		/// Cached instance: stays null until Load succeeds, and each later Load replaces it.
		/// </summary>
		private static RebrandConfiguration _i = null;

		public static RebrandConfiguration I
		{
			// Calls Load only while nothing is cached, so the first access reads the file and
			// later accesses return the same object. A missing or malformed file throws on every
			// access until a load succeeds.
			get { return _i ?? Load(); }
		}

		public static RebrandConfiguration Load()
		{
			// FileMode.Open throws if the file is missing; the using block closes the stream even
			// when deserialization throws.
			using (FileStream fs = new FileStream(Paths.RebrandConfigurationPath, FileMode.Open))
			{
				XmlSerializer ser = new XmlSerializer(typeof(RebrandConfiguration));
				RebrandConfiguration conf = (RebrandConfiguration)ser.Deserialize(fs);
				_i = conf;
				// Overrides whatever the file says, so the context menu option is off in every
				// configuration Load returns.
				_i.PCConfig_CtxMenu_Enable = false;
				return conf;
			}
		}

		/// <summary>
		/// Dotted XML element names can't be C# identifiers, so XmlElement maps them; properties
		/// without the attribute match elements by their exact, case-sensitive name.
		/// </summary>
		[XmlElement("agent.home.dir")]
		public string agenthomedir { get; set; }

		[XmlElement("agent.name")]
		public string agentname { get; set; }

		/// <summary>
		/// Declared ushort, so the element must hold an integer from 0 to 65535 or deserialization
		/// fails.
		/// </summary>
		[XmlElement("agent.ownPort")]
		public ushort agentownPort { get; set; }

		[XmlElement("agent.work.dir")]
		public string agentworkdir { get; set; }

		public bool AllowIgnorePolicy { get; set; }

		public string ApplicationCaption { get; set; }

		/// <summary>
		/// Computed from CompanyName and ApplicationCaption through IfNotNullOrEmpty, and used by
		/// BuildMsi as the product name. It has no setter, so XmlSerializer ignores it.
		/// </summary>
		public string RebrandedAppName
		{
			get
			{
				string enforcedCaption = CompanyName;
				return enforcedCaption.IfNotNullOrEmpty(ApplicationCaption);
			}
		}
		
		public string ApplicationName { get; set; }

		/// <summary>
		/// Must parse as System.Version: BuildMsi uses it as the MSI version and
		/// IncrementAppVersion rewrites it.
		/// </summary>
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// This and the other object-typed properties carry no specific type, so code reading them
		/// must check the runtime type.
		/// </summary>
		public object BackupReportEmailFrom { get; set; }

		public string BackupReportHeaderColor { get; set; }

		public bool BackupReportsEnabled { get; set; }

		public object BranchName { get; set; }

		[XmlElement("build.number")]
		public string buildnumber { get; set; }

		[XmlElement("build.vcs.number")]
		public string buildvcsnumber { get; set; }

		[XmlElement("build.vcs.number.1")]
		public string buildvcsnumber1 { get; set; }

		[XmlElement("build.vcs.number.VMs_Qavm51")]
		public string buildvcsnumberVMs_Qavm51 { get; set; }

		public string BuildBackupCloud { get; set; }

		/// <summary>
		/// Separate from Paths.BuildOutputPath, which is computed from the assembly location rather
		/// than from this value.
		/// </summary>
		public string BuildOutputPath { get; set; }

		public object BuildPropertiesDump { get; set; }

		public string CompanyName { get; set; }

		public string Configuration { get; set; }

		public string CopyrightNotice { get; set; }

		public bool CreateShortcuts { get; set; }

		public string CurrentMsiUpgradeCode { get; set; }

		public string Curl_Console { get; set; }

		public object CustomVersion { get; set; }

		public string DbFileName { get; set; }

		public string DbStatFileName { get; set; }

		public string DefaultInstallationDirectory { get; set; }

		public string DefaultLocalBackupFolder { get; set; }

		public string DefaultRecoveryFolder { get; set; }

		public string DeployLibPath { get; set; }

		[XmlElement("DotNetFramework2.0")]
		public string DotNetFramework20 { get; set; }

		public bool FirstRunSignUp { get; set; }

		public string ForgotPasswordLink { get; set; }

		public string FxCopCmdFileVersion { get; set; }

		public string FxCopRoot { get; set; }

		public string HelpfulResources { get; set; }

		public bool HideAccountSize { get; set; }

		public bool HideChangeAccountType { get; set; }

		public bool HideCreateUltrasafeAccont { get; set; }

		public string HideLicenceAgreement { get; set; }

		public string HideLicenceAgreement_Local { get; set; }

		public bool HideUpdateNotifierPopup { get; set; }

		public string HomePageBackgroundColor { get; set; }

		public string HomePageHeaderTextColor { get; set; }

		public string HomePageLabelTextColor { get; set; }

		public string HomePageLinkColor { get; set; }

		public bool HomePageTabHeaderTextBold { get; set; }

		public string HomePageTabHeaderTextColor { get; set; }

		public string HomePageTabHeaderTextSize { get; set; }

		public bool IncludeDataTransferApp { get; set; }

		public string IncludeEulaFile { get; set; }

		public object InstallerName { get; set; }

		public bool IsPmu { get; set; }

		public bool IsTabLayout { get; set; }

		public string ISUrlAbout { get; set; }

		public string ISUrlEula { get; set; }

		public string ISUrlHelp { get; set; }

		/// <summary>
		/// Takes effect in BuildMsi only when the matching WixUI_&lt;language&gt;.wxl file also
		/// exists under Includes.
		/// </summary>
		public bool WixUseTOS { get; set; }

		[XmlElement("java.io.tmpdir")]
		public string javaiotmpdir { get; set; }

		public object LandingPage { get; set; }

		public bool LocalBackupEnabled { get; set; }

		public bool LoginAsAdminAllowed { get; set; }

		public string MainProjectPath { get; set; }

		/// <summary>
		/// Shown as the manufacturer in the MSI's control panel entry, next to ISUrlHelp as the
		/// help link and ISUrlAbout as the about URL.
		/// </summary>
		public string Manufacturer { get; set; }

		public string MSBuildPath { get; set; }

		/// <summary>
		/// Parsed by InstallerCreator.UpgradeCode with new Guid, so it must be a GUID string;
		/// CurrentMsiUpgradeCode is not what that field reads.
		/// </summary>
		public string MsiUpgradeCode { get; set; }

		public string MyAccountPage { get; set; }

		public object OnlineHelpUrl { get; set; }

		/// <summary>
		/// Base of every output file name built by Paths.GetOutPath, e.g. App becomes App_x64.msi
		/// or App-de-DE.exe.
		/// </summary>
		public string OutputFileName { get; set; }

		public bool OverrideMsiUpgradeCode { get; set; }

		/// <summary>
		/// Selects the VALSAFEN.Build.&lt;type&gt;.dll and .Test.dll files that PrepareComponents
		/// copies to fixed names, and also feeds BEID.
		/// </summary>
		public string PCConfig_BuildType { get; set; }

		/// <summary>
		/// Computed from RebrandedEntityID_Local and PCConfig_BuildType through IfNotNullOrEmpty;
		/// it is get-only, so it is never read from the XML.
		/// </summary>
		public string BEID
		{
			get
			{
				return RebrandedEntityID_Local.IfNotNullOrEmpty(PCConfig_BuildType);
			}
		}

		public object PCConfig_CTC { get; set; }

		public string PCConfig_CTC_Local { get; set; }

		/// <summary>
		/// Any value from the file is replaced with false by Load.
		/// </summary>
		public bool PCConfig_CtxMenu_Enable { get; set; }

		public object PCConfig_ReferralCode { get; set; }

		public string PCConfig_ReferralCode_Local { get; set; }

		public object PCConfig_TrialAccountCreation { get; set; }

		public string PCConfig_TrialAccountCreation_Local { get; set; }

		public bool PollAdvRemoteSettings { get; set; }

		public bool PollRemotePolicy { get; set; }

		public string primaryVersion { get; set; }

		public string ProgramDataPath { get; set; }

		public string ProgramFilesPath { get; set; }

		public string PromoTextColor { get; set; }

		public string ProviderId { get; set; }

		public string QaVmName { get; set; }

		public string rebrandConfigFilePath { get; set; }

		public string rebrandConfigFilePathLocal { get; set; }

		public string rebrandConfigurationsPath { get; set; }

		public string RebrandedEntityID { get; set; }

		public string RebrandedEntityID_Local { get; set; }

		public string rebrandFolderName { get; set; }

		public bool ReduceFlickering { get; set; }

		public bool ResetQavm { get; set; }

		public string ServiceDisplayNameOverride { get; set; }

		public string SharedFilesPath { get; set; }

		public bool ShowAbout { get; set; }

		public bool ShowAvailableSpace { get; set; }

		public bool ShowChangePassword { get; set; }

		public bool ShowClassicView { get; set; }

		public bool ShowForgotPassword { get; set; }

		public string ShowFullEulaText { get; set; }

		public string ShowFullEulaText_Local { get; set; }

		public bool ShowGoToWebPortal { get; set; }

		public bool ShowInUninstallList { get; set; }

		public bool ShowLogInAutomatically { get; set; }

		public bool ShowLogoInWizardHeader { get; set; }

		public bool ShowLogout { get; set; }

		public bool ShowPhoneOnSignUp { get; set; }

		public bool ShowSupportLink { get; set; }

		public bool ShowTextInWizardHeader { get; set; }

		public object SigningKeyPassword { get; set; }

		public string SignKeyHash { get; set; }
		public string SignKeyHashDefault { get; set; }
		public string SignKeyPassword { get; set; }
		public string SignKeyPasswordDefault { get; set; }

		public string SignKeyPath { get; set; }
		public string SignKeyPathLocal { get; set; }
		public string SignKeyPathDefault { get; set; }


		public string SignProductLink { get; set; }

		public string SignToolPath { get; set; }

		public bool SkipScannerStep { get; set; }

		public string SolutionFileName { get; set; }

		public string SourcesPath { get; set; }

		public object SupportUrl { get; set; }

		public bool SwitchOffVellaDorSdkAuthorization { get; set; }

		[XmlElement("teamcity.agent.cpuBenchmark")]
		public ushort teamcityagentcpuBenchmark { get; set; }

		[XmlElement("teamcity.agent.dotnet.agent_url")]
		public string teamcityagentdotnetagent_url { get; set; }

		[XmlElement("teamcity.agent.dotnet.build_id")]
		public uint teamcityagentdotnetbuild_id { get; set; }

		[XmlElement("teamcity.auth.password")]
		public string teamcityauthpassword { get; set; }

		[XmlElement("teamcity.auth.userId")]
		public string teamcityauthuserId { get; set; }

		[XmlElement("teamcity.build.changedFiles.file")]
		public string teamcitybuildchangedFilesfile { get; set; }

		[XmlElement("teamcity.build.checkoutDir")]
		public string teamcitybuildcheckoutDir { get; set; }

		[XmlElement("teamcity.build.id")]
		public uint teamcitybuildid { get; set; }

		[XmlElement("teamcity.build.properties.file")]
		public string teamcitybuildpropertiesfile { get; set; }

		[XmlElement("teamcity.build.tempDir")]
		public string teamcitybuildtempDir { get; set; }

		[XmlElement("teamcity.build.workingDir")]
		public string teamcitybuildworkingDir { get; set; }

		[XmlElement("teamcity.buildConfName")]
		public string teamcitybuildConfName { get; set; }

		[XmlElement("teamcity.buildType.id")]
		public string teamcitybuildTypeid { get; set; }

		[XmlElement("teamcity.configuration.properties.file")]
		public string teamcityconfigurationpropertiesfile { get; set; }

		[XmlElement("teamcity.dotnet.nunitaddin")]
		public string teamcitydotnetnunitaddin { get; set; }

		[XmlElement("teamcity.dotnet.nunitlauncher")]
		public string teamcitydotnetnunitlauncher { get; set; }

		[XmlElement("teamcity.dotnet.nunitlauncher.msbuild.task")]
		public string teamcitydotnetnunitlaunchermsbuildtask { get; set; }

		[XmlElement("teamcity.dotnet.nunitlauncher1.1")]
		public string teamcitydotnetnunitlauncher11 { get; set; }

		[XmlElement("teamcity.dotnet.nunitlauncher2.0")]
		public string teamcitydotnetnunitlauncher20 { get; set; }

		[XmlElement("teamcity.dotnet.nunitlauncher2.0.vsts")]
		public string teamcitydotnetnunitlauncher20vsts { get; set; }

		[XmlElement("teamcity.dotnet.platform")]
		public string teamcitydotnetplatform { get; set; }

		[XmlElement("teamcity.projectName")]
		public string teamcityprojectName { get; set; }

		[XmlElement("teamcity.runner.properties.file")]
		public string teamcityrunnerpropertiesfile { get; set; }

		[XmlElement("teamcity.tests.recentlyFailedTests.file")]
		public string teamcitytestsrecentlyFailedTestsfile { get; set; }

		[XmlElement("teamcity.tests.runRiskGroupTestsFirst")]
		public string teamcitytestsrunRiskGroupTestsFirst { get; set; }

		[XmlElement("teamcity.version")]
		public string teamcityversion { get; set; }

		public string TextColor_LocalBackupWizard_Header { get; set; }

		public string TextColor_LocalRestoreWizard_Header { get; set; }

		public string TextColor_OnlineBackupWizard_Header { get; set; }

		public string TextColor_OnlineRestoreWizard_Header { get; set; }

		public bool TrayUIEnabled { get; set; }

		/// <summary>
		/// Declared byte, so the element must be 0–255; 256 or a negative number makes Deserialize
		/// throw.
		/// </summary>
		public byte TrialMarketing_Discount { get; set; }

		public uint TrialMarketing_PaymentPlanId { get; set; }

		public uint TrialMarketing_PromoPlanEmails { get; set; }

		public ushort TrialMarketing_PromoPlanMusicFiles { get; set; }

		public ushort TrialMarketing_PromoPlanPhotos { get; set; }

		public byte TrialMarketing_PromoPlanSize { get; set; }

		public byte TrialMarketing_PromoPlanVideos { get; set; }

		public string TrialMarketing_RegularPrice { get; set; }

		public string TrialMarketing_SalePrice { get; set; }

		public string TrialMarketingSourcesPath { get; set; }

		public object UpgradeUrl { get; set; }

		public string UrlSignUp { get; set; }

		public bool UseMessaging { get; set; }

		public string WixSharpProjectPath { get; set; }

		public string WixSharpSolutionFileName { get; set; }

        public bool HideRebootPrompt { get; set; }

        public string TimeStampUrl { get; set; }

        public string WIXPlatform { get; set; }
        /// <summary>
        /// True when WIXPlatform is empty or contains x86, so an unset value builds x86 only. For
        /// example, "x86;x64" enables both platforms and "x64" enables only x64.
        /// </summary>
        public bool IncludeX86
        {
	        get { return WIXPlatform.IsNullOrEmpty() || WIXPlatform.Contains("x86"); }
        }
        /// <summary>
        /// Needs a non-empty WIXPlatform that contains x64. Contains is case-sensitive, so "X64"
        /// does not match.
        /// </summary>
        public bool IncludeX64
        {
	        get { return !WIXPlatform.IsNullOrEmpty() && WIXPlatform.Contains("x64"); }
        }

        public bool LaunchValleLinAfterInstall { get; set; }

        /// <summary>
        /// Semicolon-separated list read by CreateInstaller. Duplicates are dropped and en-US is
        /// added first when absent, so an empty value still builds en-US.
        /// </summary>
        public string AdditionalInstallerLocales { get; set; }
        public string Locale { get; set; }
        public string NuGetArtifactoryUserName { get; set; }
        public string NuGetArtifactoryPassword { get; set; }

        public bool IsSignPcBinaries { get; set; }

        public string AZURE_KEY_VAULT_TENANT_ID { get; set; }

        public string AZURE_KEY_VAULT_URL { get; set; }
        public string AZURE_KEY_VAULT_CLIENT_ID { get; set; }

        public string AZURE_KEY_VAULT_CLIENT_SECRET { get; set; }

        public string AZURE_KEY_VAULT_CERTIFICATE { get; set; }

        public string SignToolType { get; set; }

        public void IncrementAppVersion()
        {
	        System.Version ver = new System.Version(ApplicationVersion);
	        ver = new System.Version(ver.Major, ver.Minor, ver.Build + 1);
	        string text = File.ReadAllText(Paths.RebrandConfigurationPath);
	        text = text.Replace(ApplicationVersion, ver.ToString());
	        File.WriteAllText(Paths.RebrandConfigurationPath, text);
	        Load();
        }
    }
}
