/*
 * Configures the main filler that puts application binaries into the installation directory under
 * %ProgramFiles%. It keeps executables, libraries, type libraries, images, the EULA and
 * .exe.config files from the build output. A long exclude list removes test, tooling and
 * per-configuration files, and rebrand settings extend that list. A set of shared libraries and
 * tools is marked permanent. A FillFile override places the x86 and x64 copies of two runtime DLLs
 * in the root folder, each with an architecture condition.
 */
using System;
using System.IO;
using WixSharp;
using System.Collections.Generic;
using VALSAFEN.Installer.WixSharp.Tools;
using File = WixSharp.File;

namespace VALSAFEN.Installer.WixSharp.Fillers.ComponentsFillers
{
    public class ProgramFilesComponentsFiller : ComponentsFiller
    {
        public ProgramFilesComponentsFiller()
            : base(string.Empty)
        {
            string rebrandedName = RebrandConfiguration.I.RebrandedAppName;
            // Without a default installation directory the root is %ProgramFiles%\<name>. With
            // one, for example "Tools", it becomes %ProgramFiles%\Tools\<name>.
            if (RebrandConfiguration.I.DefaultInstallationDirectory.IsNullOrEmpty())
            {
                InstallerRoot = Path.Combine("%ProgramFiles%", rebrandedName);
            }
            else
            {
                InstallerRoot = Path.Combine("%ProgramFiles%",
                                             RebrandConfiguration.I.DefaultInstallationDirectory,
                                             rebrandedName);
            }
        }

        protected override bool IsInstallDir
        {
            // WixSharp treats a Dir with this flag as the INSTALLDIR directory that the
            // [INSTALLDIR] references in other fillers resolve to.
            get { return true; }
        }

        /// <summary>
        /// Turned on here so every file the masks reject is listed in the build log.
        /// </summary>
        protected override bool LogSkipped
        {
            get { return true; }
        }

        /// <summary>
        /// A file needs to match only one of these masks. For .rtf files, only names ending in
        /// eula.rtf qualify.
        /// </summary>
        protected override IEnumerable<string> GetComponentIncludeMasks()
        {
            return new List<string>
            {
                "*.exe",
                "*.dll",
                "*.html",
                "*.tlb",
                "*.ocx",
                "*.ico",
                "*.gif",
                "*.png",
                "*.jpg",
                "*.bmp",
                "*eula.rtf",
                "*.exe.config"
            };
        }

        /// <summary>
        /// A file matching any of these masks is dropped even if an include mask matched it. The
        /// conditional additions below extend the list per rebrand.
        /// </summary>
        protected override IEnumerable<string> GetComponentExcludeMasks()
        {
            var result = new List<string>
                    {
                        "*wixsharp*",
                        "*.test.*dll",
                        "*Moq.dll",
                        "*Rhino.Mocks.dll",
                        "*nunit*",
                        "*.vshost.*",
                        "*consolebackup*",
                        "*\\VALSAFEN.ShellExtTools.exe*",
                        "*VSBackupNet.tlb",
                        "*CtxMenu64.dll",
                        "*CtxMenu.dll",
                        "*boost.exe",
                        "*exec.exe*",
                        "*Microsoft.Win32.TaskScheduler.resources.dll",
                        "*WaitForExit.exe*",
                        "*MsiCustomActions.dll",
                        "*MsiModifyLocalPackage.exe",
                        "*Jalderia.Sdk.PowerShell.dll",
                        "*ObraLio.TestFunc.dll",
                        "*VALSAFEN.Build.*.dll",
                        "*VALSAFEN.Tools.dll",
                        "*tools.diplay.*",
                        "*CacheFolderRemover.exe.config",
                        "*AccountCreatorRunner.exe.config",
                        "*Integration.BrivoNorImpl.exe.config",
                        "*ObraLio.DataTransfer.App.exe.config",
                        "*SMessaging.exe.config",
                        "*EvriTro.exe.config",
                        "*ValleLinLauncher.exe.config",
                        "*ValleLinW.exe.config",
                        "*SUpdateNotifier.exe.config",
                        "*Uninstaller.exe.config",
                        "*Upgrade.exe.config",
                        "*VALSAFEN.SDK.Console.exe*",
                        "*installer*banner.bmp",
                        @"*\x64\System.Data.SQLite.dll",
                        @"*\x86\System.Data.SQLite.dll",
                        @"*\uk\*",
                        @"*\baremetal.slimplatform.physical\*",
                        @"*\net48\*",
                        @"*\Signed\*",
                        "*Tools.Display.exe",
                        @"*\Microsoft.Deployment.WindowsInstaller.dll",
                        @"*\net45\*",
                        @"*\net452\*",
                        @"*\net462\*"
                    };

            // Only when BEID is exactly "1120" are avgsos*.dll files kept. Any other value,
            // including empty, excludes them.
            if (RebrandConfiguration.I.BEID != "1120")
            {
                result.Add(@"*\avgsos*.dll");
            }

            // The VellaDor binaries ship only when the build type is exactly "VellaDor".
            if (RebrandConfiguration.I.PCConfig_BuildType != "VellaDor")
            {
                result.Add(@"*\VALSAFEN_BACKUP.exe");
                result.Add(@"*\ServicepointSdkHelper.dll");
                result.Add(@"*\VALSAFEN_BACKUP.exe.config");
                result.Add(@"*vellador*.*");
            }

			// With the context menu disabled, srm.exe is excluded. Its permanent mask then has no
			// effect, because permanence is checked only on included files.
			if (!RebrandConfiguration.I.PCConfig_CtxMenu_Enable)
			{
                result.Add(@"*srm.exe");
			}

            // Appends the fixed list of SQL Server management library names to the exclusions.
            result.AddRange(GetUnusedSMOLibraries());
            return result;
        }

        /// <summary>
        /// Returns a new array of library file names on each call. Only the exclude list uses it.
        /// </summary>
        private string[] GetUnusedSMOLibraries()
        {
            return new string[]
                       {
                           @"Microsoft.SqlServer.ServiceBrokerEnum.dll",
                           @"Microsoft.SqlServer.SqlClrProvider.dll",
                           @"Microsoft.SqlServer.SqlTDiagm.dll",
                           @"Microsoft.SqlServer.SqlWmiManagement.dll",
                           @"Microsoft.SqlServer.SString.dll",
                           @"Microsoft.SqlServer.Types.dll",
                           @"Microsoft.SqlServer.WmiEnum.dll",
                           @"Microsoft.SqlServer.Assessment.dll",
                           @"Microsoft.SqlServer.BatchParserClient.dll",
                           @"Microsoft.SqlServer.ConnectionInfoExtended.dll",
                           @"Microsoft.SqlServer.Diagnostics.Strace.dll",
                           @"Microsoft.SqlServer.Dmf.Common.dll",
                           @"Microsoft.SqlServer.Dmf.dll",
                           @"Microsoft.SqlServer.Management.Assessment.dll",
                           @"Microsoft.SqlServer.Management.Collector.dll",
                           @"Microsoft.SqlServer.Management.CollectorEnum.dll",
                           @"Microsoft.SqlServer.Management.RegisteredServers.dll",
                           @"Microsoft.SqlServer.Management.Sdk.Sfc.dll",
                           @"Microsoft.SqlServer.Management.SqlParser.dll",
                           @"Microsoft.SqlServer.Management.Utility.dll",
                           @"Microsoft.SqlServer.Management.UtilityEnum.dll",
                           @"Microsoft.SqlServer.Management.XEvent.dll",
                           @"Microsoft.SqlServer.Management.XEventDbScoped.dll",
                           @"Microsoft.SqlServer.Management.XEventDbScopedEnum.dll",
                           @"Microsoft.SqlServer.Management.XEventEnum.dll",
                           @"Microsoft.SqlServer.PolicyEnum.dll",
                           @"Microsoft.SqlServer.RegSvrEnum.dll"
                       };
        }

        /// <summary>
        /// Matching files get SetComponentPermanent(true). Windows Installer leaves permanent
        /// components in place on uninstall, so these files survive removal of the product.
        /// </summary>
        protected override IEnumerable<string> GetPermanentAttributesMasks()
        {
            return new List<string>
            {
                @"*\System.Data.SQLite.dll",
                @"*\x64\SQLite.Interop.dll",
                @"*\x86\SQLite.Interop.dll",
                @"*cachefolderremover.exe",
                @"*\x64\avgsos.dll",
                @"*\x86\avgsos.dll",
                @"*\x64\VellaDorWrapper.dll",
                @"*\x86\VellaDorWrapper.dll",
                @"*Operations.dll",
                @"*Operations.Logger.dll",
                @"*Uninstaller.exe",
                @"*vallelin.exe.config",
                @"*obralio.service.exe.config",
                @"*sosuploadagent.exe.config",
                @"*VALSAFEN.SharedContracts.dll",
                @"*VALSAFEN.SharedEverywhere.dll",
                @"*Common.dll",
                @"*SharpShell.dll",
                @"*srm.exe",
                @"*\Integration.PInvoke.dll",
                @"*\Integration.TaskService.dll",
                @"*\VALSAFEN.SharedEverywhere.dll"
            };
        }

        /// <summary>
        /// Handles only msvcp100.dll and msvcr100.dll. Every other file goes straight to the base
        /// placement.
        /// </summary>
        protected override void FillFile(Dir fillerRoot, Dir currentRoot, File fileEntity, long fileSize, long totalSize)
        {
            // Lower-cased so the name comparison ignores case.
            string fileName = Path.GetFileName(fileEntity.Name).ToLower();
            if (fileName == "msvcp100.dll" || fileName == "msvcr100.dll")
            {
                // Name of the file's parent folder in the build output. For
                // C:\build\x64\msvcr100.dll this is "x64".
                string dirName = Path.GetFileName(Path.GetDirectoryName(fileEntity.Name));
                // Both architecture copies are moved from their mirrored x86/x64 folder to the
                // filler's root leaf, so they share one target folder and the conditions below
                // choose which one installs.
                currentRoot = fillerRoot;
                switch (dirName)
                {
                    case "x86":
                        // VersionNT64 is a Windows Installer property that is set only on 64-bit
                        // Windows, so the x86 copy installs only on 32-bit systems.
                        fileEntity.Condition = "NOT VersionNT64";
                        break;
                    case "x64":
                        fileEntity.Condition = "VersionNT64";
                        break;
                    default:
                        // Copies in any other folder are dropped here, before signing and before
                        // being added.
                        return;
                }
            }

            base.FillFile(fillerRoot, currentRoot, fileEntity, fileSize, totalSize);
        }
    }
}
