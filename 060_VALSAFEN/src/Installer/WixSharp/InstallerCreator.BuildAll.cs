using System.Reflection;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;
using WixSharp.Bootstrapper;

namespace VALSAFEN.Installer.WixSharp
{
	public static partial class InstallerCreator
	{
		/// <summary>
		/// Builds the x86 and x64 MSIs for one locale and the setup bundle that chains them, with this
		/// executable as its silent bootstrapper application (CustomSilentBA); then signs the bundle's
		/// engine and the bundle itself.
		/// </summary>
		private static void BuildAll(string language)
		{
			string msiX86 = BuildMsi(Platform.x86, language);
			string msiX64 = BuildMsi(Platform.x64, language);

			Bundle bundle = new Bundle(RebrandConfiguration.I.RebrandedAppName,
			                           new MsiPackage(msiX86) {InstallCondition = "NOT VersionNT64"},
			                           new MsiPackage(msiX64) {InstallCondition = "VersionNT64"})
			                {
				                Language = language,
				                Version = new System.Version(RebrandConfiguration.I.ApplicationVersion),
				                Manufacturer = RebrandConfiguration.I.Manufacturer,
				                UpgradeCode = BundleUpgradeCode,
				                Application = new ManagedBootstrapperApplication(Assembly.GetExecutingAssembly().Location)
			                };
			bundle.WixSourceFormated += Bootstrapper_WixSourceFormated_BA;

			string bundlePath = bundle.Build(Paths.GetOutPath(bundle));
			if (!System.IO.File.Exists(bundlePath))
			{
				throw new System.IO.IOException("The bundle was not compiled properly. See log for details.");
			}
			DigitalySignBootstrapperEngine(bundlePath);
			SignTool.SignFileAndCheck(bundlePath);
		}
	}
}
