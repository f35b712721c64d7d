/*
 * Drives the whole installer build. CreateInstaller first copies build-type specific assemblies to
 * fixed names, then runs BuildAll once per distinct locale, adding en-US at the front when the
 * configured list lacks it. BuildMsi assembles a WixSharp project from RebrandConfiguration values
 * and the project fillers, compiles the MSI to a path from Paths.GetOutPath, and hands it to
 * SignMsi. SignMsi swaps a freshly packed managed assembly into the MSI before signing, so the
 * signature covers the final content. The two bundle helpers sign a copy of the running assembly
 * and the detached bootstrapper engine through SignTool and insignia.
 */
using VALSAFEN.Installer.WixSharp;
using VALSAFEN.Installer.WixSharp.Fillers;
using VALSAFEN.Installer.WixSharp.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WixSharp;
using WixSharp.Bootstrapper;
using WixSharp.Controls;
using WixSharp.UI.Forms;
using File = WixSharp.File;
using Path = System.IO.Path;
using Action = WixSharp.Action;

namespace VALSAFEN.Installer.WixSharp
{
	public static partial class InstallerCreator
	{
		/// <summary>
		/// Parsed from MsiUpgradeCode during type initialization; a value that isn't a GUID string
		/// throws there, at the latest when BuildMsi first reads this field and before any MSI is
		/// compiled.
		/// </summary>
		public static readonly Guid UpgradeCode = new Guid(RebrandConfiguration.I.MsiUpgradeCode);

		/// <summary>
		/// Fixed across builds, unlike the MSI upgrade code, which comes from the configuration.
		/// </summary>
		public static readonly Guid BundleUpgradeCode = new Guid("1F04FE83-CBA6-44DE-AB82-07913F4B5B11");

		public static void CreateInstaller()
		{
			// Runs before any build so that the fixed-name VALSAFEN.Build.dll and
			// VALSAFEN.Build.Test.dll match the configured build type.
			PrepareComponents();

			// Splits on semicolons and drops exact duplicates. For example, "de-DE;fr-FR;de-DE"
			// gives de-DE, fr-FR, and the insert below turns it into en-US, de-DE, fr-FR. A null
			// or empty setting yields just en-US. Distinct is case-sensitive, so "en-us" does not
			// stop en-US from being added.
			List<string> locales = string.IsNullOrEmpty(RebrandConfiguration.I.AdditionalInstallerLocales) ? new List<string>() : RebrandConfiguration.I.AdditionalInstallerLocales.Split(';').Distinct().ToList();
			if (!locales.Contains("en-US"))
			{
				locales.Insert(0, "en-US");
			}
			// Each value passed to BuildAll here is a locale string such as en-US.
			foreach (string platform in locales)
			{
				BuildAll(platform);
			}
		}

		/// <summary>
		/// Copies the running assembly into the temp folder under its own file name, overwriting a
		/// copy left by an earlier run, and signs that copy. It then rewrites the generated WiX
		/// source so that every occurrence of the assembly's file name becomes the signed copy's
		/// full path.
		/// </summary>
		private static void Bootstrapper_WixSourceFormated_BA(ref string content)
		{
			string source = Assembly.GetExecutingAssembly().Location;
			string temp = Path.Combine(Path.GetTempPath(), Path.GetFileName(source));
			Directory.CreateDirectory(Path.GetDirectoryName(temp));
			System.IO.File.Copy(source, temp, true);
			SignTool.SignFileAndCheck(temp);
			content = content.Replace(Path.GetFileName(source), temp);
		}

		/// <summary>
		/// Detaches the bundle engine with insignia, signs it, and reattaches it. Returns
		/// insignia's nonzero detach or reattach code, otherwise 0.
		/// </summary>
		public static int DigitalySignBootstrapperEngine(string bootstrapperFileToSign)
		{
			string insignia = Path.Combine(global::WixSharp.Compiler.WixLocation, "insignia.exe");
			// The detached engine is written to this temp name with .exe appended. The finally
			// block deletes it whether the steps succeed, return an error code or throw.
			string engineFile = Path.GetTempFileName() + ".exe";

			try
			{
				int exitCode;
				ExternalTool tool = new ExternalTool
				{
					ExePath = insignia,

					Arguments = "-ib \"{0}\" -o \"{1}\"".FormatWith(bootstrapperFileToSign, engineFile)
				};

				// Detach step: -ib reads the bundle and writes its engine to engineFile. A nonzero
				// code returns at once, before anything has been written back to the bundle.
				exitCode = tool.ConsoleRun();

				if (exitCode != 0)
					return exitCode;

				// Signs the detached engine in place, so the reattach below embeds the signed
				// copy.
				SignTool.SignFileAndCheck(engineFile);

				tool = new ExternalTool
				{
					ExePath = insignia,

					Arguments = "-ab \"{1}\" \"{0}\" -o \"{0}\"".FormatWith(
										bootstrapperFileToSign, engineFile)
				};

				exitCode = tool.ConsoleRun();

				return exitCode;
			}
			finally
			{
				System.IO.File.Delete(engineFile);
			}
		}

		private static string BuildMsi(Platform platform, string language)
		{
			// Resets WixSharp's automatic id counters so that ids generated for this MSI don't
			// continue from an earlier locale or platform build in the same process.
			WixEntity.ResetIdGenerator();
			// For language de-DE this resolves to WixUI_de-DE.wxl under Includes; a null language
			// falls back to WixUI_en_us.wxl.
			string tosRemovableTemplatePath = Paths.GetIncludeItem("WixUI_" + (language ?? "en_us") + ".wxl");

			Project project = new Project(RebrandConfiguration.I.RebrandedAppName, new WixObject[0])
			                  {
				                  Platform = platform,
				                  InstallScope = InstallScope.perMachine,
				                  ControlPanelInfo = {Manufacturer = RebrandConfiguration.I.Manufacturer, HelpLink = RebrandConfiguration.I.ISUrlHelp, UrlInfoAbout = RebrandConfiguration.I.ISUrlAbout}
			                  };
			project.Name = RebrandConfiguration.I.RebrandedAppName;
			project.UpgradeCode = UpgradeCode;
			project.BannerImage = Paths.GetBuildImage("installer_top_banner.bmp");
			project.BackgroundImage = Paths.GetBuildImage("installer_left_banner.bmp");
			project.Language = language;
			// The custom localization file is used only when WixUseTOS is set and the file
			// actually exists; otherwise no localization file is assigned.
			project.LocalizationFile = RebrandConfiguration.I.WixUseTOS && System.IO.File.Exists(tosRemovableTemplatePath) ? tosRemovableTemplatePath : null;

			// Runs after platform, language, images and control panel info are set, so the fillers
			// see those values.
			new ProjectFillers().FillAll(project);

			// Identity and version are assigned after the fillers, so any values they set here are
			// overwritten. Each build gets a new product GUID, the configured upgrade code, and
			// ApplicationVersion, which must parse as a System.Version or this throws.
			project.GUID = Guid.NewGuid();
			project.UpgradeCode = UpgradeCode;
			project.Version = new Version(RebrandConfiguration.I.ApplicationVersion);
			// For example, OutputFileName App with x64 and de-DE gives App_x64-de-DE.msi in the
			// build output folder, while x86 with en-US gives App.msi.
			string outPath = Paths.GetOutPath(project);
			project.BuildMsi(outPath);
			// Stops the build with an IOException before signing if compilation left no file at
			// outPath.
			if (!System.IO.File.Exists(outPath))
			{
				throw new System.IO.IOException("The MSI was not compiled properly. See log for details.");
			}
			SignMsi(outPath, platform);
			return outPath;
		}

		/// <summary>
		/// Replaces a binary inside the compiled MSI, named as found in the generated wxs, with an
		/// assembly newly packed from the built installer exe, then signs the MSI. Signing comes
		/// last because changing MSI content afterwards would invalidate the signature. The packed
		/// file is named asm_x86.dll or asm_x64.dll in the temp folder, so the two platforms don't
		/// share one file.
		/// </summary>
		private static void SignMsi(string msiPath, Platform platform)
		{
			Console.Write("SignMsi: "+msiPath);
			string manifestWxsFile = Paths.GetWixItem("VALSAFEN.Installer.WixSharp.g.wxs");
			string asmInMsiName = SignTool.GetAsmBinName(manifestWxsFile);
			var newAsmFilePath = Path.Combine(Path.GetTempPath(), $"asm_{platform}.dll");
			MsiTool.PackManagedAsm(Paths.GetBuildTarget("VALSAFEN.Installer.WixSharp.exe"), newAsmFilePath, null, platform);
			MsiTool.RunVbScript("ReplaceBinaryInMsi", new[] { msiPath, asmInMsiName, newAsmFilePath });

			SignTool.SignFileAndCheck(msiPath);
		}

		/// <summary>
		/// Copies build-type specific assemblies to fixed names, overwriting. E.g. build type Pro
		/// copies VALSAFEN.Build.Pro.dll to VALSAFEN.Build.dll. A missing source throws.
		/// </summary>
		private static void PrepareComponents()
		{
			string sourceFile = Paths.GetBuildTarget("VALSAFEN.Build.{0}.dll".F(RebrandConfiguration.I.PCConfig_BuildType));
			string targetFile = Paths.GetBuildTarget("VALSAFEN.Build.dll");

			string testSourceFile = Paths.GetBuildTarget("VALSAFEN.Build.{0}.Test.dll".F(RebrandConfiguration.I.PCConfig_BuildType));
			string testTargetFile = Paths.GetBuildTarget("VALSAFEN.Build.Test.dll");

			System.IO.File.Copy(sourceFile, targetFile, true);
			System.IO.File.Copy(testSourceFile, testTargetFile, true);
		}
	}
}
