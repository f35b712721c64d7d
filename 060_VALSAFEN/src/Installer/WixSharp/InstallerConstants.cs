/*
 * Holds fixed values for the installer build: minimum .NET Framework version and build, minimum
 * Windows build and version string, a web installer payload file name, and string ids for a .NET
 * installer package and for backup packages in generic, x86 and x64 forms.
 */
using System;

namespace VALSAFEN.Installer.WixSharp
{
	public static class InstallerConstants
	{
		public static readonly Version MinDotnetFrameworkVersion = new Version(4,8);
		public const string DotnetInstallerPayloadFileName = "ndp48-web.exe";

		public const string DotnetInstallerPackageId = "DotnetInstaller";

		public const int MinDotnetFrameworkBuild = 528040;

		public const int MinWindowsBuild = 7601;

		public const string MinVersionNT = "v6.1";

		public const string BackupPackageId = "Backup";

		public const string BackupPackageIdX86 = "Backup_X86";

		public const string BackupPackageIdX64 = "Backup_X64";
	}
}
