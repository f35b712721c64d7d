/*
 * Builds the working tree for a recovery-media image. Product and console packages are pulled from
 * the installation repository, and generated recovery configurations are written as files under
 * the base build path. MSI packages are then expanded with an administrative msiexec install, and
 * their contents are moved into an image-storage layout and a console directory. Every written
 * file passes through CopyStreamEntryToFile, which records it in the StreamEntry properties or the
 * package list that later steps read. UnpackRmb and the product relocation steps delete and
 * rebuild their target directories, so files must be copied or generated first, the console must
 * be unpacked before anything is placed under its directory, and configs must be relocated only
 * after the product binaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Xml.Serialization;

using Jalderia.Base.Tracing;
using Jalderia.Common;

namespace Jalderia.Sdk.Rmb
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// All paths are fixed in the constructor, while the recorded entries build up as methods run,
    /// so an instance carries state from one step to the next.
    /// </summary>
    internal sealed class RmbHelper
    {
        #region structures

        /// <summary>
        /// Kind of a written file; CopyStreamEntryToFile uses it to decide which property or list
        /// receives the entry.
        /// </summary>
        internal enum StreamType
        {
            RmbPackage,
            JalderiaPackage,
            BmrConfigFile,
            LinuxLifeCdConfigFile,
            ServiceConfigFile
        }

        /// <summary>
        /// A mutable value type: assigning it to a property or adding it to the list copies its
        /// fields. A default instance has a null FilePath, which UnpackRmb treats as "no console
        /// package recorded".
        /// </summary>
        internal struct StreamEntry
        {
            internal StreamType Type;
            /// <summary>
            /// Source of the file content; SaveStreamToFile reads it from its current position to
            /// the end. Callers dispose it right after copying, so entries kept afterwards are used
            /// only for FilePath and MetaInfo.
            /// </summary>
            internal Stream Stream;

            /// <summary>
            /// Destination of the copy: the base build path combined with the file name supplied by
            /// the repository or the config generator.
            /// </summary>
            internal string FilePath;
            /// <summary>
            /// Package metadata, set only for packages copied from the repository and read for
            /// OSCapacity and role checks; generated configs leave it unset.
            /// </summary>
            internal JalderiaInstallationPackage MetaInfo;
        }

        #endregion

        #region consts

        /// <summary>
        /// Temporary folder under the base build path into which every 64-bit product MSI is
        /// expanded; it is deleted after relocation.
        /// </summary>
        internal const string UnpackedMsiDirectoryName = "temp_unpacked_msi";
        /// <summary>
        /// Temporary folder inside the console directory that receives the expanded console MSI.
        /// </summary>
        internal const string UnpackedRmbDirectoryName = "temp_unpacked_rmb_msi";

        internal const string ProductDirectoryName = "JALDERIA";

        internal const string ProductBinariesDirectoryName = "Jallero Software";
        internal const string ProductBinariesProgramDirectoryName = "program";
        internal const string ProductBinariesWinrootDirectoryName = "winroot";
        internal const string ProductBinariesLayoutFileName = "layout.ini";

        /// <summary>
        /// Relative part appended to the rmbPath constructor argument; every console-side path
        /// starts from it.
        /// </summary>
        internal const string RmbDirectoryName = @"program\Console";
        internal const string RmbWizardConfigName = "rmb.xml";
        internal const string RmbDefaultInitConfigName = "RMBInit.xml";
        internal const string RmbWizardAppName = "rmbwizard.exe";

        internal const string ImageStorageDirectoryName = "ImageStorage";

        internal const string RecoveryMediaDirectoryName = "RecoveryMedia";
        internal const string RmbStorageDirectoryName = "RMBStorage";

        internal const string WinpeCustomDirectoryName = "winpe_custom_x64";
        internal const string LinuxCustomDirectoryName = "linux_custom_x64";

        private const string DefaultRecoveryImageName = "JALDERIA_Recovery_Env";
        
        /// <summary>
        /// Combined with ALLUSERSPROFILE in the constructor to form RmbLogPath.
        /// </summary>
        private const string RmbLogRelativePath = @"Jallero Software\Remote Management\Log\RMBEngine.log"; 

        #endregion

        #region vars

        private readonly TraceSource traceSource;
        
        /// <summary>
        /// Backing store for CopiedProductPackages, created on first access.
        /// </summary>
        private List<StreamEntry> copiedProductPackages;

        #endregion

        #region ctor

        /// <summary>
        /// Derives every path once from the two roots. For example, rmbPath "C:\R" gives
        /// RmbDirectoryPath "C:\R\program\Console", RecoveryMediaPath
        /// "C:\R\program\Console\RecoveryMedia" and RmbStorageLinuxCustomPath
        /// "C:\R\program\Console\RMBStorage\default\linux_custom_x64\custom". No directories are
        /// created here.
        /// </summary>
        internal RmbHelper(string baseBuildPath, string rmbPath, TraceSource trace)
        {
            BaseBuildPath = baseBuildPath;

            traceSource = trace;

            RmbDirectoryPath = System.IO.Path.Combine(rmbPath, RmbDirectoryName);

            UnpackedRmbDirectoryPath = System.IO.Path.Combine(RmbDirectoryPath, UnpackedRmbDirectoryName);
            RecoveryMediaPath = System.IO.Path.Combine(RmbDirectoryPath, RecoveryMediaDirectoryName);
            RmbStoragePath = System.IO.Path.Combine(RmbDirectoryPath, RmbStorageDirectoryName);
            ProductWinpeCustomPath = System.IO.Path.Combine(RmbDirectoryPath, WinpeCustomDirectoryName);
            RmbStorageLinuxCustomPath = System.IO.Path.Combine(RmbStoragePath, "default", LinuxCustomDirectoryName, "custom");

            ImageStoragePath = System.IO.Path.Combine(BaseBuildPath, ImageStorageDirectoryName);
            ImageStorageProductPath = System.IO.Path.Combine(ImageStoragePath, ProductDirectoryName);

            UnpackedMsiTmpPath = System.IO.Path.Combine(BaseBuildPath, UnpackedMsiDirectoryName);

            RmbWizardConfigPath = System.IO.Path.Combine(RmbDirectoryPath, RmbWizardConfigName);
            RmbWizardAppPath = System.IO.Path.Combine(RmbDirectoryPath, RmbWizardAppName);

            // A missing variable stops construction, so every constructed instance has a log path.
            var logRootPath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
            if (logRootPath == null)
                throw new ApplicationException("Cannot get environment variable 'ALLUSERSPROFILE'");

            RmbLogPath = System.IO.Path.Combine(logRootPath, RmbLogRelativePath);
        }

        #endregion

        #region properties

        internal string BaseBuildPath { get; private set; }

        internal string RmbLogPath { get; private set; }

        /// <summary>
        /// These four are overwritten by CopyStreamEntryToFile, so a second entry of the same type
        /// replaces the first.
        /// </summary>
        internal StreamEntry RmbPackage { get; set; }
        internal StreamEntry BmrConfig { get; set; }
        internal StreamEntry LinuxLifeCdConfig { get; set; }
        internal StreamEntry ProductServiceConfig { get; set; }
        /// <summary>
        /// Lazily created so callers can Add without a null check; it holds each product package in
        /// the order it was copied.
        /// </summary>
        internal List<StreamEntry> CopiedProductPackages
        {
            get
            {
                if (copiedProductPackages == null)
                    copiedProductPackages = new List<StreamEntry>();
                return copiedProductPackages;
            }
        }

        // rmb pathes
        internal string RmbDirectoryPath { get; private set; }
        internal string UnpackedRmbDirectoryPath { get; private set; }

        internal string RecoveryMediaPath { get; private set; }
        internal string RmbStoragePath { get; private set; }
        internal string ProductWinpeCustomPath { get; private set; }
        internal string RmbStorageLinuxCustomPath { get; private set; }

        internal string ImageStoragePath { get; private set; }
        internal string ImageStorageProductPath { get; private set; }

        // product pathes
        internal string UnpackedMsiTmpPath { get; private set; }

        internal string RmbWizardAppPath { get; private set; }
        internal string RmbWizardConfigPath { get; private set; }

        #endregion

        #region internal helper methods

        /// <summary>
        /// Empties a directory by deleting and recreating it. Both helpers only log failures, so if
        /// deletion fails the old contents remain and the method still returns normally.
        /// </summary>
        internal void RecreateDirectory(string directoryPath)
        {
            SafeDeleteDirectory(directoryPath);
            SafeCreateDirectory(directoryPath);
        }

        /// <summary>
        /// Writes the entry's stream to FilePath through File.Create, so the parent directory must
        /// already exist and an existing file is overwritten. It then records the entry by type:
        /// product packages are appended, and every other type replaces the stored entry.
        /// </summary>
        internal void CopyStreamEntryToFile(StreamEntry streamEntry)
        {
            SaveStreamToFile(streamEntry.Stream, streamEntry.FilePath);

            switch (streamEntry.Type)
            {
                case StreamType.RmbPackage:
                    RmbPackage = streamEntry;
                    break;
                case StreamType.JalderiaPackage:
                    CopiedProductPackages.Add(streamEntry);
                    break;
                case StreamType.BmrConfigFile:
                    BmrConfig = streamEntry;
                    break;
                case StreamType.LinuxLifeCdConfigFile:
                    LinuxLifeCdConfig = streamEntry;
                    break;
                case StreamType.ServiceConfigFile:
                    ProductServiceConfig = streamEntry;
                    break;
            }
        }

        /// <summary>
        /// Runs an administrative msiexec install ("/a", no UI) that extracts the package's files
        /// into destinationPath, and blocks until it exits. A process that cannot start, or a
        /// non-zero exit code, is traced and thrown as ApplicationException.
        /// </summary>
        internal void UnpackMsiPackage(StreamEntry packageStream, string destinationPath)
        {
            traceSource.TraceMessage(TraceEventType.Information,
                                     "Start unpacking process. Package='{0}'. Destination='{1}",
                                     packageStream.FilePath, destinationPath);

            var processStartInfo = new ProcessStartInfo
                {
                    FileName = "msiexec.exe",
                    Arguments = string.Format("/a \"{0}\" /qn targetdir=\"{1}\"", packageStream.FilePath, destinationPath),
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(packageStream.FilePath)
                };

            var process = Process.Start(processStartInfo);

            if (process == null)
            {
                var message = string.Format("Cannot unpack '{0}'. External process '{1}' failed to start.", packageStream.FilePath, processStartInfo.FileName);
                traceSource.TraceMessage(TraceEventType.Error, message);
                throw new ApplicationException(message);
            }
            process.WaitForExit();

            traceSource.TraceMessage(TraceEventType.Information,
                                     "Finish unpacking package process.");

            if (process.ExitCode != 0)
            {
                var message = string.Format("Unpacking failed, return code='{0}'", process.ExitCode);
                traceSource.TraceMessage(TraceEventType.Error, message);
                throw new ApplicationException(message);
            }
        }

        /// <summary>
        /// Asks the installation-server component for the product version, lists the repository's
        /// packages for that version and role mask, and saves each one under the base build path.
        /// Packages with the console role become the RmbPackage entry, or are skipped when
        /// copyRmbPackage is false; all others are appended to CopiedProductPackages. If several
        /// console packages come back, the last one saved is kept.
        /// </summary>
        internal void CopyProductPackages(IJalderiaComponentManager componentManager, string roleMask, bool copyRmbPackage)
        {
            traceSource.TraceMessage(TraceEventType.Information, "Copy product packages. Recovery role mask '{0}'.", roleMask);

            const JalderiaComponentFlag componentFlag = JalderiaComponentFlag.InstallationServer;
            var component = componentManager.GetComponent(componentFlag);
            // One component object is cast to both the installation-server and the repository
            // interface, and either cast throws InvalidCastException if the object does not
            // implement it.
            var installationServerComponent = (IJalderiaInstallationServer)component;
            var productVersion = installationServerComponent.GetVersion(Guid.Empty, Guid.Empty);

            traceSource.TraceMessage(TraceEventType.Information, "Product version {0}", productVersion);
            var repository = (IJalderiaInstallationRepository)component;

            var packages = repository.EnumPackages(productVersion, roleMask);

            traceSource.TraceMessage(TraceEventType.Information, "Packages count = {0}", packages.Length);
            foreach (var package in packages)
            {
                // With copyRmbPackage false no console entry is recorded, so a later UnpackRmb
                // throws.
                if (!copyRmbPackage && package.HasRoleMask(JalderiaComputerRole.ServerRemoteManagementConsole.ToString()))
                    continue;

                var streamEntry = new StreamEntry
                    {
                        Type = package.HasRoleMask(JalderiaComputerRole.ServerRemoteManagementConsole.ToString())
                                   ? StreamType.RmbPackage
                                   : StreamType.JalderiaPackage
                    };

                traceSource.TraceMessage(TraceEventType.Information,
                                         "Package: ProductName = '{0}', RoleMask = '{1}'",
                                         package.ProductName, package.RoleMask.ToString());

                string fileName;
                // The repository stream is disposed when the block ends, after the file has been
                // written.
                using (streamEntry.Stream = repository.GetPackage(package, out fileName))
                {
                    streamEntry.FilePath = Path.Combine(BaseBuildPath, fileName);
                    streamEntry.MetaInfo = package;
                    CopyStreamEntryToFile(streamEntry);
                }
            }
        }

        /// <summary>
        /// Asks the configuration provider for the interactive bare-metal recovery config as a
        /// stream plus a file name, and saves it under the base build path as BmrConfig; the stream
        /// is disposed after copying.
        /// </summary>
        internal void GenerateBmrConfig(IJalderiaBareMetalRecoveryConfig bmrConfig, JalderiaBareMetalRecoveryConfigCreationFlags bmrFlags)
        {
            StreamEntry entry = new StreamEntry();

            string fileName;
            bmrConfig.GetBareMetalRecoveryInteractiveConfig(bmrFlags, out entry.Stream, out fileName);
            entry.FilePath = Path.Combine(BaseBuildPath, fileName);

            traceSource.TraceMessage(TraceEventType.Information, "Generate config: path = '{0}'", entry.FilePath);
            using (entry.Stream)
            {
                entry.Type = StreamType.BmrConfigFile;
                CopyStreamEntryToFile(entry);
            }
        }

        /// <summary>
        /// Same pattern for the Linux live-CD config, stored as LinuxLifeCdConfig;
        /// RelocateProductConfigs later moves it under RmbStorageLinuxCustomPath.
        /// </summary>
        internal void GenerateLinuxLiveCdConfig(IJalderiaBareMetalRecoveryConfig bmrConfig,
                                                JalderiaBareMetalRecoveryConfigCreationFlags bmrFlags)
        {
            var entry = new StreamEntry();

            string fileName;
            bmrConfig.GetLinuxLiveCdConfig(bmrFlags, out entry.Stream, out fileName);
            entry.FilePath = Path.Combine(BaseBuildPath, fileName);

            traceSource.TraceMessage(TraceEventType.Information, "Generate config for Linux LiveCD: path = '{0}'", entry.FilePath);
            using (entry.Stream)
            {
                entry.Type = StreamType.LinuxLifeCdConfigFile;
                CopyStreamEntryToFile(entry);
            }
        }

        /// <summary>
        /// Same pattern for the recovery-environment service config, requested with
        /// SecurityMode.None and stored as ProductServiceConfig.
        /// </summary>
        internal void GenerateServiceConfig(IJalderiaBareMetalRecoveryConfig bmrConfig)
        {
            var entry = new StreamEntry();

            string fileName;
            bmrConfig.GetRecoveryEnvironmentServiceConfig(Base.SecurityMode.None, out entry.Stream, out fileName);
            entry.FilePath = Path.Combine(BaseBuildPath, fileName);

            traceSource.TraceMessage(TraceEventType.Information, "Generate config: path = '{0}'", entry.FilePath);
            using (entry.Stream)
            {
                entry.Type = StreamType.ServiceConfigFile;
                CopyStreamEntryToFile(entry);
            }

            traceSource.TraceMessage(TraceEventType.Information, "Configuration files created.");
        }

        /// <summary>
        /// Needs a console package recorded by CopyProductPackages with copyRmbPackage true.
        /// Recreating RmbDirectoryPath deletes anything already placed under it, including
        /// RecoveryMedia, RMBStorage and rmb.xml, so this must run before those are written.
        /// </summary>
        internal void UnpackRmb()
        {

            if (string.IsNullOrEmpty(RmbPackage.FilePath))
            {
                traceSource.TraceMessage(TraceEventType.Error,
                                         "Cannot find the RMB package");
                throw new FileNotFoundException("The RMB package not found in the installation repository. Please, contact your system administrator to resolve the issue.");
            }

            RecreateDirectory(RmbDirectoryPath);
            // The unpack folder lives inside RmbDirectoryPath, so it is recreated after its
            // parent.
            RecreateDirectory(UnpackedRmbDirectoryPath);
            UnpackMsiPackage(RmbPackage, UnpackedRmbDirectoryPath);
            RelocateRmbBinaries();

            // Only the extracted tree is removed; the copied MSI under the base build path stays.
            SafeDeleteDirectory(UnpackedRmbDirectoryPath);

            traceSource.TraceMessage(TraceEventType.Information, "The RMB unpacked");
        }

        /// <summary>
        /// Recreates ImageStoragePath, which also removes its product subfolder, and the temporary
        /// folder. It then expands only packages whose OSCapacity is 64, all into that one folder,
        /// and flattens the result with RelocateProductBinaries. Packages of other capacities stay
        /// in the list and still appear in the wizard config.
        /// </summary>
        internal void UnpackProductPackages()
        {
            RecreateDirectory(ImageStoragePath);
            RecreateDirectory(UnpackedMsiTmpPath);

            foreach (StreamEntry packageStream in CopiedProductPackages)
            {
                if (packageStream.MetaInfo.OSCapacity == 64)
                {
                    UnpackMsiPackage(packageStream, UnpackedMsiTmpPath);
                }
            }

            RelocateProductBinaries();

            SafeDeleteDirectory(UnpackedMsiTmpPath);
        }

       
        /// <summary>
        /// Copies the console files from their place inside the expanded MSI (Jallero
        /// Software\Remote Management\program\Console) up to RmbDirectoryPath, overwriting files of
        /// the same name.
        /// </summary>
        internal void RelocateRmbBinaries()
        {
            var rmbSource = new DirectoryInfo(System.IO.Path.Combine(UnpackedRmbDirectoryPath, System.IO.Path.Combine(ProductBinariesDirectoryName, System.IO.Path.Combine("Remote Management", "program", "Console"))));
            var rmbTarget = new DirectoryInfo(RmbDirectoryPath);
            CopyDirectoryContent(rmbSource, rmbTarget);
        }

        /// <summary>
        /// Copies the winpe_custom_x64 folder delivered with the console into RecoveryMedia, so it
        /// needs UnpackRmb to have run first.
        /// </summary>
        internal void RelocateWinpeBinaries()
        {
            var winpeSource = new DirectoryInfo(ProductWinpeCustomPath);
            var winpeTarget = new DirectoryInfo(RecoveryMediaPath);
            CopyDirectoryContent(winpeSource, winpeTarget);
        }

        /// <summary>
        /// Moves every file found in every subdirectory, at any depth, of the expanded Jallero
        /// Software folder flat into ImageStorageProductPath. It then adds an empty program folder,
        /// the expanded winroot folder and an empty layout.ini. Recreating ImageStorageProductPath
        /// here removes anything moved in earlier, so RelocateProductConfigs must run afterward.
        /// </summary>
        internal void RelocateProductBinaries()
        {
            RecreateDirectory(ImageStorageProductPath);

            var binaryPackageSubDirPathes = Directory.EnumerateDirectories(System.IO.Path.Combine(UnpackedMsiTmpPath, ProductBinariesDirectoryName), "*", SearchOption.AllDirectories);

            foreach (string subDirPath in binaryPackageSubDirPathes)
            {
                IEnumerable<string> binaryFilePathes = Directory.EnumerateFiles(subDirPath);

                foreach (string filePath in binaryFilePathes)
                {
                    var destFilePath = System.IO.Path.Combine(ImageStorageProductPath, System.IO.Path.GetFileName(filePath));
                    // File.Move fails when the destination exists, so an older file is removed
                    // first; if two folders hold the same file name, the last one moved wins.
                    SafeDeleteFile(destFilePath);
                    SafeMoveFile(filePath, destFilePath);
                }
            }

            SafeCreateDirectory(System.IO.Path.Combine(ImageStorageProductPath, ProductBinariesProgramDirectoryName));
            // winroot is taken from the root of the temporary folder, not from under Jallero
            // Software. If it is absent, only a warning is logged.
            SafeMoveDirectory(System.IO.Path.Combine(UnpackedMsiTmpPath, ProductBinariesWinrootDirectoryName), System.IO.Path.Combine(ImageStorageProductPath, ProductBinariesWinrootDirectoryName));

            SafeCreateFile(System.IO.Path.Combine(ImageStorageProductPath, ProductBinariesLayoutFileName));
        }

        /// <summary>
        /// Moves the generated configs to their final places by file name: the BMR and service
        /// configs into ImageStorageProductPath, and the live-CD config into
        /// RmbStorageLinuxCustomPath. A config that was never generated has a null FilePath; the
        /// null-coalescing keeps GetFileName from receiving null, and SafeMoveFile then logs the
        /// missing source and skips it.
        /// </summary>
        internal void RelocateProductConfigs()
        {
            SafeMoveFile(BmrConfig.FilePath, System.IO.Path.Combine(ImageStorageProductPath, System.IO.Path.GetFileName(BmrConfig.FilePath ?? string.Empty)));
            SafeMoveFile(ProductServiceConfig.FilePath, System.IO.Path.Combine(ImageStorageProductPath, System.IO.Path.GetFileName(ProductServiceConfig.FilePath ?? string.Empty)));
            SafeMoveFile(LinuxLifeCdConfig.FilePath, System.IO.Path.Combine(RmbStorageLinuxCustomPath, System.IO.Path.GetFileName(LinuxLifeCdConfig.FilePath ?? string.Empty)));
        }

        /// <summary>
        /// Points the initialisation parameters at the prepared directories: an amd64 ISO named
        /// JALDERIA_Recovery_Env.iso in the user's Personal (Documents) folder, with the product,
        /// WinPE files and saved-configuration paths taken from this instance.
        /// </summary>
        internal RmbInitParameters GetRmbInitParams()
        {
            return new RmbInitParameters
            {
                Platform = Base.Rmb.RmbPlatform.Amd64,
                ProductPath = ImageStorageProductPath,
                Target = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                TargetType = Base.Rmb.RmbTargetType.Iso,
                TargetName = string.Format("{0}.iso", DefaultRecoveryImageName),
                LogFile = RmbLogPath,
                InstallDotNet = true,
                SearchForWaik = Base.Rmb.RmbWaikSearchMode.Yes,
                WinpeFilesPath = RecoveryMediaPath,
                SavedCustomConfigurationPath = RmbStoragePath,
                SavedCustomConfigurationName = "default",
                LocaleWinpe = "ea"
            };
        }

        /// <summary>
        /// Describes the build for the wizard and writes it to rmb.xml in the console directory,
        /// replacing any existing file; it must therefore run after UnpackRmb, which recreates that
        /// directory. Only file names are written for configs and packages, so the configs must
        /// have been generated but may already have been relocated.
        /// </summary>
        internal void GenerateRmbWizardConfig()
        {
            traceSource.TraceMessage(TraceEventType.Information, "Generate RMB Wizard XML config '{0}'", RmbWizardConfigPath);

            var param = new RmbWizardParameters
            {
                ImageStoragePath = ImageStoragePath,
                MsiPath = BaseBuildPath,
                DestinationPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                DestinationIso = string.Format("{0}.iso", DefaultRecoveryImageName),
                DestinationWim = string.Format("{0}.wim", DefaultRecoveryImageName),
                Locale = "ea",
                HideMsiList = true,
                Iso = "bootcd.iso",
                LogPath = RmbLogPath
            };
            
            // Both supplementary config files are listed for all platforms.
            param.SupplementaryFiles.Add(new RmbWizardSupplementaryFile(System.IO.Path.GetFileName(BmrConfig.FilePath), RmbWizardParameters.Platform.All));
            param.SupplementaryFiles.Add(new RmbWizardSupplementaryFile(System.IO.Path.GetFileName(ProductServiceConfig.FilePath), RmbWizardParameters.Platform.All));

            foreach (StreamEntry copiedPackage in CopiedProductPackages)
            {
               
                RmbWizardParameters.Platform platformCapacity;
                // Maps package bitness to a wizard platform: 32 gives X86, 64 gives Amd64, and any
                // other value (e.g. 0) gives All.
                switch (copiedPackage.MetaInfo.OSCapacity)
                {
                    case 32:
                        platformCapacity = RmbWizardParameters.Platform.X86;
                        break;
                    case 64:
                        platformCapacity = RmbWizardParameters.Platform.Amd64;
                        break;
                    default:
                        platformCapacity = RmbWizardParameters.Platform.All;
                        break;
                }

                // Every package is added with the second argument true; the third is whether the
                // package has the client-console role.
                param.Msi.Add(new RmbWizardMsiEntry(System.IO.Path.GetFileName(copiedPackage.FilePath), 
                    true, copiedPackage.MetaInfo.HasRoleMask(JalderiaComputerRole.ClientConsole.ToString()), platformCapacity));
            }

            using (StreamWriter sw = new StreamWriter(RmbWizardConfigPath, false))
            {
                sw.Write(param.GetXmlConfig().InnerXml);
                sw.Close();
                
                traceSource.TraceMessage(TraceEventType.Information, "Configuration xml was created");
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Copies in 8 KiB chunks from the input's current position until Read returns 0; neither
        /// stream is rewound first.
        /// </summary>
        private static void CopyStream(Stream input, Stream output)
        {
            var buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }

        /// <summary>
        /// Creates or truncates the file and fills it from the stream; the parent directory must
        /// exist.
        /// </summary>
        private static void SaveStreamToFile(Stream stream, string filePath)
        {
            using (Stream output = File.Create(filePath))
            {
                CopyStream(stream, output);
                output.Close();
            }
        }

        /// <summary>
        /// The Safe* helpers check for existence first and turn any exception into a warning trace.
        /// Callers therefore continue after a failed file-system step and cannot assume it
        /// succeeded.
        /// </summary>
        private void SafeCreateDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                traceSource.TraceMessage(TraceEventType.Information, "The directory '{0}' already exists", directoryPath);
                return;
            }

            try
            {
                Directory.CreateDirectory(directoryPath);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot create directory '{0}'", directoryPath);
            }
        }

        private void SafeDeleteDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
                return;

            try
            {
                Directory.Delete(directoryPath, true);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot delete directory '{0}'", directoryPath);
            }
        }

        /// <summary>
        /// Directory.Move fails if destDirPath already exists; RelocateProductBinaries avoids that
        /// by recreating the parent just before.
        /// </summary>
        private void SafeMoveDirectory(string srcDirPath, string destDirPath)
        {
            if (!Directory.Exists(srcDirPath))
            {
                traceSource.TraceMessage(TraceEventType.Warning, "The directory '{0}' does not exists", srcDirPath);
                return;
            }

            try
            {
                Directory.Move(srcDirPath, destDirPath);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot move directory '{0}' to '{1}'", srcDirPath, destDirPath);
            }
        }

        /// <summary>
        /// Creates an empty file and closes the handle at once; an existing file is left untouched.
        /// </summary>
        private void SafeCreateFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                traceSource.TraceMessage(TraceEventType.Information, "The file '{0}' already exists", filePath);
                return;
            }

            try
            {
                File.Create(filePath).Dispose();
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot create file '{0}'", filePath);
            }
        }

        private void SafeDeleteFile(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            try
            {
                File.Delete(filePath);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot delete file '{0}'", filePath);
            }
        }

        /// <summary>
        /// overwrite is passed through to File.Copy; when it is false, an existing destination
        /// makes the copy fail and only a warning is logged.
        /// </summary>
        private void SafeCopyFile(string srcFilePath, string destFilePath, bool overwrite)
        {
            if (!File.Exists(srcFilePath))
            {
                traceSource.TraceMessage(TraceEventType.Warning, "The file '{0}' does not exists", srcFilePath);
                return;
            }
            
            try
            {
                File.Copy(srcFilePath, destFilePath, overwrite);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot copy file '{0}' to '{1}'", srcFilePath, destFilePath);
            }
        }

        /// <summary>
        /// Creates the destination's directory first. File.Move still fails if the destination file
        /// exists, and that failure is logged rather than thrown.
        /// </summary>
        private void SafeMoveFile(string srcFilePath, string destFilePath)
        {
            if (!File.Exists(srcFilePath))
            {
                traceSource.TraceMessage(TraceEventType.Warning, "The file '{0}' does not exists", srcFilePath);
                return;
            }
                
            SafeCreateDirectory(Path.GetDirectoryName(destFilePath));
            
            try
            {
                File.Move(srcFilePath, destFilePath);
            }
            catch
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot move file '{0}' to '{1}'", srcFilePath, destFilePath);
            }
        }

        /// <summary>
        /// Recursively copies the files and subfolders of source into target, overwriting files
        /// with the same name. It returns at once when both paths are equal ignoring case, which
        /// would otherwise copy a folder onto itself. Unlike the Safe* helpers, exceptions from
        /// GetFiles or CopyTo propagate, so a missing source folder throws.
        /// </summary>
        private void CopyDirectoryContent(DirectoryInfo source, DirectoryInfo target)
        {
            if (string.Equals(source.FullName, target.FullName, StringComparison.CurrentCultureIgnoreCase))
                return;
            
            SafeCreateDirectory(target.FullName);

            // files
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.ToString(), file.Name), true);

            // directories
            foreach (DirectoryInfo directory in source.GetDirectories())
            {
                // CreateSubdirectory returns the folder if it already exists, so copying merges
                // into an existing tree.
                DirectoryInfo newDir = target.CreateSubdirectory(directory.Name);
                CopyDirectoryContent(directory, newDir);
            }
        }

        #endregion
    }
}
