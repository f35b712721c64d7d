/*
 * Resolves every file and folder location the installer build uses, all anchored on the folder of
 * the running assembly. BuildTargetPath is that folder, BuildOutputPath is its parent and
 * PCFolderPath its grandparent; the project, lib, include, script, wix and merge module folders
 * are built from these. The GetOutPath overloads derive output file names from
 * RebrandConfiguration.OutputFileName plus platform and language suffixes.
 */
using System.IO;
using System.Reflection;
using VALSAFEN.Installer.WixSharp.Tools;
using WixSharp;
using WixSharp.Bootstrapper;
using File = System.IO.File;

namespace VALSAFEN.Installer.WixSharp
{
	public static class Paths
	{
		public static string BuildTargetPath
		{
			get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
		}

		public static string MergeModulesPath
		{
			get { return Path.Combine(Path.Combine(PCFolderPath, "installer"), "MergeModules"); }
		}

		public static string PCFolderPath
		{
			// For example, an assembly in C:\pc\out\bin gives C:\pc. Path.GetDirectoryName returns
			// null at a drive root, so the assembly needs at least two folder levels above it.
			get { return Path.GetDirectoryName(Path.GetDirectoryName(BuildTargetPath)); }
		}

		public static string ProjectPath
		{
			get
			{
				return Path.Combine(PCFolderPath, "sources\\VALSAFEN.Installer.WixSharp");
			}
		}

		public static string LibPath
		{
			get
			{
				return Path.Combine(PCFolderPath, "Lib");
			}
		}

		public static string BuildOutputPath
		{
			get
			{
				return Path.GetDirectoryName(BuildTargetPath);
			}
		}

		public static string RebrandConfigurationPath
		{
			get { return Path.Combine(BuildTargetPath, "RebrandConfiguration.xml"); }
		}

		public static string IncludesPath
		{
			get { return Path.Combine(ProjectPath, "Includes"); }
		}

		public static string GetBuildTarget(string fileName)
		{
			return Path.Combine(BuildTargetPath, fileName);
		}

		public static string GetBuildImage(string imageName)
		{
			return Path.Combine(BuildTargetPath, "images", imageName);
		}

		public static string GetBuildOutput(string fileName)
		{
			return Path.Combine(BuildOutputPath, fileName);
		}

		public static string GetLibItem(string fileName)
		{
			return Path.Combine(LibPath, fileName);
		}

		public static string GetIncludeItem(string fileName)
		{
			return Path.Combine(IncludesPath, fileName);
		}

		public static string GetWixItem(string fileName)
		{
			return Path.Combine(ProjectPath, "wix", fileName);
		}

		public static string GetMergeModule(string fileName)
		{
			return Path.Combine(MergeModulesPath, fileName);
		}

		public static string GetOutPath(string append, string extension)
		{
			return GetBuildOutput("{0}{1}{2}".F(RebrandConfiguration.I.OutputFileName, append, extension));
		}

		public static string GetOutPath(Project project)
		{
			// x86 gets no platform suffix and every other platform gets _x64. An empty language or
			// en-US adds nothing, and any other language adds -language, e.g. App_x64-fr-FR.msi.
			return GetBuildOutput("{0}{1}{2}{3}".F(RebrandConfiguration.I.OutputFileName, project.Platform == Platform.x86 ? "" : "_x64",
				project.Language == string.Empty || project.Language == "en-US" ? "" : "-" + project.Language, ".msi"));
		}
		public static string GetOutPath(Bundle bundle)
		{
			// Bundle names carry no platform suffix: App.exe for en-US, App-fr-FR.exe for fr-FR.
			return GetBuildOutput("{0}{1}{2}".F(RebrandConfiguration.I.OutputFileName,
				bundle.Language == string.Empty || bundle.Language == "en-US" ? "" : "-" + bundle.Language, ".exe"));
		}

		public static string GetScriptsPath()
		{
			return Path.Combine(ProjectPath, "Scripts");
		}

		public static string GetScript(string scriptName)
		{
			// ChangeExtension adds or replaces the extension, so both ReplaceBinaryInMsi and
			// ReplaceBinaryInMsi.txt resolve to ReplaceBinaryInMsi.vbs under Scripts.
			return Path.Combine(GetScriptsPath(), Path.ChangeExtension(scriptName, ".vbs"));
		}
	}
}
