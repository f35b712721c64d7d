/*
 * Removes an installed app's leftovers from disk, the registry and Task Scheduler, driven by Run
 * through nine ordered steps. Most paths come from ValleLin.exe.config in the install folder, read
 * through ValleLinConfig, and from the common application data folder, whose path is computed once
 * and cached. Folder removals go through FoldersCollection and DeleteFolders, which empty each
 * tree depth-first and queue a folder that still won't go for deletion at reboot. Those paths are
 * recorded so HasScheduledForDeleteFiles can tell Program to offer a restart. File deletions retry
 * briefly and otherwise only log.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Settings.Xml;
using VALSAFEN.Client.Core.Tools;
using File = System.IO.File;

namespace Uninstaller
{
    public sealed class Uninstall
    {
        /// <summary>
        /// With this MoveFileEx flag and a null target, the existing path is queued for deletion at
        /// the next restart instead of being moved.
        /// </summary>
        private const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;
        
        private const string cacheFolderRemoverFileName = "CacheFolderRemover.exe";
        private const string dbStorageFileName = "ValleLin.db";
        private const string dbRecoverFileName = "recover.db";
        private const string dbConfigFileName = "dbConfig.mdb";
        private const string dbProtectFileName = "db_tbl_Protect.mdb";
        private const string dbTempProtectFileName = "db_tbl_tempProtect.mdb";
        private const string dbConfigLdbFileName = "dbConfig.ldb";
        private const string dbProtectLdbFileName = "db_tbl_Protect.ldb";
        private const string dbTempProtectLdbFileName = "db_tbl_tempProtect.ldb";

        private readonly string appPath;
        private string appCommonDataFolder;
        /// <summary>
        /// Holds the paths that DeleteOnStartup queued successfully; DeleteInstallFolderIfEmpty and
        /// HasScheduledForDeleteFiles read it.
        /// </summary>
        private readonly List<string> entriesToDeleteOnStartup = new List<string>();

        private XmlFile vallelinConfig;

        /// <summary>
        /// An optional extra folder level between the common application data folder and the app
        /// caption; null or empty adds no level.
        /// </summary>
        private readonly string _companyName;

        /// <summary>
        /// DeleteAlways removes the whole tree. IfEmpty removes a folder only when it has no
        /// entries, so contents such as backups survive.
        /// </summary>
        private enum DeleteCondition
        {
            DeleteAlways,
            IfEmpty
        }

        /// <summary>
        /// Maps each path to its condition, with case-insensitive keys, so paths that differ only
        /// in case count as the same folder.
        /// </summary>
        private sealed class FoldersCollection : Dictionary<string, DeleteCondition>
        {
            public FoldersCollection() : base(StringComparer.OrdinalIgnoreCase)
            {
            }

            /// <summary>
            /// Merges another collection; entries already present keep their condition.
            /// </summary>
            public void Add(FoldersCollection folders)
            {
                foreach (var folder in folders) Add(folder.Key, folder.Value);
            }

            /// <summary>
            /// Hides the dictionary's Add so that null or empty paths are skipped and a duplicate
            /// keeps its first condition instead of throwing. Example: adding C:\Data as IfEmpty
            /// and then c:\data as DeleteAlways leaves IfEmpty.
            /// </summary>
            public new void Add(string key, DeleteCondition value)
            {
                if (!string.IsNullOrEmpty(key) && !ContainsKey(key)) base.Add(key, value);
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int ExpandEnvironmentStrings([MarshalAs(UnmanagedType.LPTStr)]string source, [Out] StringBuilder destination, int size);
        
        /// <summary>
        /// SHChangeNotify event and flag values: a directory's contents changed, and item1 is a
        /// path string.
        /// </summary>
        private const Int32 SHCNE_UPDATEDIR = 0x00001000;
        private const Int32 SHCNF_PATH = 0x0005;

        [DllImport("Shell32.dll")]
        private static extern Int32 SHChangeNotify(Int32 eventId, Int32 flags,
	        [MarshalAs(UnmanagedType.LPTStr)] string item1, IntPtr item2);


        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);

        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath); 

        /// <summary>
        /// appPath must not be null or empty; a null or empty companyName adds no folder level.
        /// </summary>
        public Uninstall(string appPath, string companyName)
        {
            Guard.AgainstNullOrEmpty(appPath, "appPath");
            this.appPath = appPath;
            _companyName = companyName;
        }

        #region Helpers

        /// <summary>
        /// Loaded on first use from the install folder and kept for the life of this object.
        /// </summary>
        private XmlFile ValleLinConfig => vallelinConfig ?? (vallelinConfig = new AppConfigFile(Path.Combine(appPath, "ValleLin.exe.config"), Program.Log));

        #endregion

        /// <summary>
        /// The remover runs first because step 8 deletes its executable from the install folder.
        /// Run catches nothing, so an exception escaping any step stops the remaining steps.
        /// </summary>
        public void Run()
        {
            //1. CacheFolderRemover
            RunCacheFolderRemover();

            //2. Remove VALSAFEN app desktop icon.
            DeleteShortcutFromDesktop();

            //3. Install folder, if empty
            DeleteInstallFolderIfEmpty();

            //4. Windows ScheduleTasks
            DeleteScheduleTasks();

            // The users' settings files are read now: step 5 deletes them with the common
            // application data folder.
            var usersFolders = GetAllFoldersFromUsersConfig();

            //5. AppData
            DeleteRootAppDataFolders();

            //6. Refresh start menu cache
            RefreshUserStartMenuAndDesktopCache();
            
            //7. VALSAFEN registry
            DeleteValsafenRegistryKey();
            
            //8. files in install folder
            DeleteFiles();

            //9. Delete other folders
            DeleteFolders(GetFoldersForDeletion(usersFolders));
        }

        private void DeleteShortcutFromDesktop()
        {
            Program.Log.Debug("Going to delete shortcut from desktop");

            // The shared config.xml under the common application data folder names the desktop
            // shortcut; without that file no shortcut is touched.
            var configFile = Path.Combine(GetAppFolderInCommonApplicationDataFolder(), "config.xml");
            
            Program.Log.Debug("Try to read config by path [{0}]", configFile);

            if (File.Exists(configFile))
            {
                string rebrandedDesktopIconName = null;
                try
                {
                    // With XmlResolver set to null, Load does not resolve external resources such
                    // as a DTD.
                    var configDoc = new System.Xml.XmlDocument
                    {
                        XmlResolver = null
                    };

                    configDoc.Load(configFile);
                    var desktopIconName = configDoc.SelectSingleNode("//Config/RebrandedDesktopIconName");

                    if (desktopIconName != null)
                    {
                        rebrandedDesktopIconName = desktopIconName.InnerText;
                    }

                    Program.Log.Debug("Rebranded desktop icon name [{0}]", rebrandedDesktopIconName);
                }
                catch (Exception e)
                {
                    Program.Log.Error(e, "Failed to read config.xml by [{0}]", configFile);
                }

                // This return is also reached after a read failure, since the name then stays
                // null.
                if (string.IsNullOrWhiteSpace(rebrandedDesktopIconName))
                {
                    return;
                }

                // The shortcut is looked up on the all-users desktop; for example, the name Backup
                // gives Backup.lnk there.
                var pathToDesktopIcon = Path.Combine(DesktopHelper.GetAllUsersDesktopFolderPath(),
                    $"{rebrandedDesktopIconName}.lnk");

                Program.Log.Debug("Try to delete shortcut by path [{0}]", pathToDesktopIcon);

                if (File.Exists(pathToDesktopIcon))
                {
                    DeleteFile(pathToDesktopIcon);

                    // Tells the shell that the desktop folder changed, so it updates its view of
                    // that folder.
                    SHChangeNotify(SHCNE_UPDATEDIR, SHCNF_PATH, DesktopHelper.GetAllUsersDesktopFolderPath(),
                        IntPtr.Zero);
                }
                else
                {
                    Program.Log.Debug("Shortcut was not found");
                }
            }
            else
            {
                Program.Log.Debug("Config file was not found");
            }
        }

        private static void RefreshUserStartMenuAndDesktopCache()
        {
            // Programs is the current user's Start menu programs folder, and the change notice
            // makes the shell re-read it.
            string sFolderPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.Programs);
            
            SHChangeNotify(SHCNE_UPDATEDIR, SHCNF_PATH, sFolderPath, IntPtr.Zero);
        }

        /// <summary>
        /// Four targets are removed whatever they contain: the roaming and local per-user folders,
        /// the %ALLUSERSPROFILE% folder and the common application data folder, the first three
        /// named by ApplicationCaption.
        /// </summary>
        private void DeleteRootAppDataFolders()
        {
            var foldersToDelete = GetAppFoldersInLocalApplicationDataFolder();
            foldersToDelete.Add(GetAppFolderInAllUsersFolder(), DeleteCondition.DeleteAlways);
            foldersToDelete.Add(GetAppFolderInCommonApplicationDataFolder(), DeleteCondition.DeleteAlways);
            DeleteFolders(foldersToDelete);
        }

        private void DeleteFolders(FoldersCollection folders)
        {
            Program.Log.Debug("Going to delete following folders:");
            // Every folder is logged before any deletion starts, so the log shows the full plan.
            foreach (var folder in folders) Program.Log.Debug("[{0}] with condition [{1}]", folder.Key, folder.Value.ToString());

            foreach (var folder in folders)
            {
                // Each folder gets its own try, so a failure is logged and the remaining folders
                // are still processed.
                try
                {
                    // An IfEmpty folder that does not exist also passes this test, and
                    // DeleteFolder then returns at once.
                    if (folder.Value == DeleteCondition.DeleteAlways || !DirectoryHasFilesOrFolders(folder.Key)) 
                        DeleteFolder(folder.Key);
                    else 
                        Program.Log.Warn("The folder [{0}] was not deleted because it wasn't empty!", folder.Key);
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            }
        }

        private void DeleteFolder(string folder)
        {
            // Skips missing folders and the temp folder itself. The comparison trims trailing
            // separators and is case-sensitive; for instance, C:\Temp\ matches a temp path of
            // C:\Temp\. The temp folder holds the log.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ||
                folder.TrimEnd(Path.DirectorySeparatorChar) == Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar))
                return;

            // If listing fails, the array stays empty, and the method still goes on to the
            // subfolders and the final delete attempts.
            var files = new string[0];
            try
            {
                files = Directory.GetFiles(folder);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }

            string ctxMenuLog = null;

            foreach (var file in files)
            {
                if (Path.GetFileName(file)
                    .Equals("CtxMenu.dll (explorer.exe).log", StringComparison.OrdinalIgnoreCase))  // Lock file set up by ShellExtension
                    ctxMenuLog = file;  // Delay deleting; work around locking issue while deleting this folder tree hierarchy
                else
                    DeleteFile(file);
            }

            var subfolders = new string[0];
            try
            {
                subfolders = Directory.GetDirectories(folder);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }

            // Works depth-first: every subfolder is emptied and removed before this folder.
            foreach (var subfolder in subfolders) DeleteFolder(subfolder);

            if (!string.IsNullOrEmpty(ctxMenuLog))
            {
                DeleteFile(ctxMenuLog);
            }
            
            // Directory.Delete without recursion needs an empty folder, so a file that survived
            // DeleteFile makes every try fail. There are 10 tries with a 100 ms pause after each
            // failure, about one second in all, before the folder is queued for deletion at
            // reboot.
            var numberOfTries = 10;

            do
            {
                try
                {
                    Directory.Delete(folder);
                    Program.Log.Debug("Deleted [{0}]", folder);
                    break;
                }
                catch (Exception ex)
                {
                    numberOfTries--;
                    Thread.Sleep(100);

                    if (numberOfTries == 0)
                    {
                        Program.Log.Error("Could not delete folder [{0}] - {1}", folder, ex.Message);

                        // Only a folder still present is queued, and a successful queue is what
                        // HasScheduledForDeleteFiles later reports.
                        if (Directory.Exists(folder))
                            DeleteOnStartup(folder);
                        break;
                    }
                }
            } while (true);
        }

        /// <summary>
        /// Deletes the install folder only when it has no entries or all of its entries are already
        /// queued for deletion at reboot; the first other entry stops the check.
        /// </summary>
        private void DeleteInstallFolderIfEmpty()
        {
            string[] entries;
            try
            {
                // An unreadable or missing install folder is logged and left alone.
                entries = Directory.GetFileSystemEntries(appPath);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
                return;
            }

            if (entries.Length == 0)
            {
                Program.Log.Info("The app folder [{0}] is empty. Going to delete it.", appPath);
                DeleteFolder(appPath);
            }
            else
            {
                var emptyFolder = true;
                foreach (var entry in entries)
                {
                    // Entries are compared with queued paths by exact, case-sensitive string
                    // match.
                    if (!entriesToDeleteOnStartup.Contains(entry))
                    {
                        emptyFolder = false;
                        Program.Log.Warn("[{0}] is not marked for deletion. Skiping deletion of [{1}]", entry, appPath);
                        break;
                    }
                }

                if (emptyFolder) DeleteFolder(appPath);
            }
        }

        /// <summary>
        /// Each DeleteFile call handles and logs its own failure, so one stuck file does not stop
        /// the rest of the list.
        /// </summary>
        private void DeleteFiles()
        {
            var files = GetFilesForDeletion();

            Program.Log.Debug("Going to delete following files:");
            foreach (var file in files) Program.Log.Debug("[{0}]", file);

            foreach (var file in files) DeleteFile(file);
        }

        private void DeleteFile(string file)
        {
            Program.Log.Debug("Deleting " + file);

            // Missing files are only logged, so the lists can safely name files that a given
            // install does not have.
            if (!File.Exists(file))
            {
                Program.Log.Info(file + " not exists");
                return;
            }

            try
            {
                // Resetting the attributes clears read-only, which would otherwise make
                // File.Delete fail. A failure here only warns, and the delete is still tried.
                System.IO.File.SetAttributes(file, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                Program.Log.Warn("Could not set file attributes [{0}] - {1}", file, ex.Message);
            }
            
            // Uses the same 10 tries with 100 ms pauses as DeleteFolder, but a file that still
            // can't be deleted is not queued for reboot and does not count toward
            // HasScheduledForDeleteFiles.
            var numberOfTries = 10;

            do
            {
                try
                {
                    System.IO.File.Delete(file);
                    Program.Log.Debug("ok");
                    break;
                }
                catch (Exception ex)
                {
                    numberOfTries--;
                    Thread.Sleep(100);

                    if (numberOfTries == 0)
                    {
                        Program.Log.Error("Could not delete file [{0}] - {1}", file, ex.Message);
                        Program.Log.Error("[{0}] will be deleted by Installer custom action after Uninstaller.exe is closed.", file);
                        
                        // Prints the path to standard output only if the file is still there.
                        if(File.Exists(file)) Console.WriteLine("Cannot delete: " + file);
                        break;
                    }
                }
            } while (true);
        }

        /// <summary>
        /// One scheduler object serves every creator name and is disposed after the loop.
        /// </summary>
        private void DeleteScheduleTasks()
        {
            Program.Log.Debug("Deleting schedule tasks");

            using (var scheduler = new VALSAFEN.Integration.Scheduler2.Scheduler())
            {
                var serviceTasksCreators = this.GetServiceTasksCreators();

                foreach (var creator in serviceTasksCreators)
                {
                    DeleteServiceTasksForCreator(scheduler, creator);
                }
            }
        }

        /// <summary>
        /// Names the task creators whose tasks are removed, in this order.
        /// </summary>
        public string[] GetServiceTasksCreators()
        {
            return new[]
            {
                "Online Backup Scheduler",
                "Live Protect Scheduler",
                "Local Backup Scheduler",
                "Online Backup Update Notifier"
            };
        }


        /// <summary>
        /// Errors are logged per creator, so the remaining names are still processed.
        /// </summary>
        private void DeleteServiceTasksForCreator(VALSAFEN.Integration.Scheduler2.Scheduler scheduler, string creator)
        {
            Program.Log.Debug("Deleting schedule tasks for {0}", creator);
            try
            {
                scheduler.DeleteAllTasksFor(creator);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex, "Error deleting schedule tasks at DeleteAllTasks() for {0}", creator);
            }
        }

        /// <summary>
        /// The users' settings folders are added first, so their conditions win over any later
        /// duplicate. The recovery and local backup defaults go only if empty. The listed install
        /// subfolders and the cache and package folders named after ApplicationName are removed
        /// entirely.
        /// </summary>
        private FoldersCollection GetFoldersForDeletion(FoldersCollection usersFolders)
        {
            var folders = new FoldersCollection();
            folders.Add(usersFolders);
            folders.Add(GetDefaultRecoveryFolder(), DeleteCondition.IfEmpty);
            folders.Add(GetDefaultLocalBackupFolder(), DeleteCondition.IfEmpty);
            folders.Add(Path.Combine(appPath, "DownChache"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "cache"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "db"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "DownCache"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "EncryptedFiles"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "images"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "logs"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "packages"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "Recover"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "resources"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "Temporary"), DeleteCondition.DeleteAlways);
            
            // ApplicationName names the cache folders. For instance, App gives App Cache under
            // both the install folder and the common application data folder, and App Packages
            // under the latter.
            var appName = ValleLinConfig.GetValue<string>("ApplicationName");
            
            folders.Add(Path.Combine(appPath, "pmu"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, appName + " Cache"), DeleteCondition.DeleteAlways);
            
            var commonAppData = GetAppFolderInCommonApplicationDataFolder();
            folders.Add(Path.Combine(commonAppData, appName + " Cache"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(commonAppData, appName + " Packages"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "x86"), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(appPath, "x64"), DeleteCondition.DeleteAlways);

            return folders;
        }
        
        private void RunCacheFolderRemover()
        {
            // Both paths are quoted with trailing separators trimmed, since under the usual
            // Windows argument parsing a backslash right before a closing quote escapes it.
            // Example: C:\App\ is passed as "C:\App".
            var attr = $"\"{GetAppFolderInCommonApplicationDataFolder().TrimEnd(Path.DirectorySeparatorChar)}\" \"{appPath.TrimEnd(Path.DirectorySeparatorChar)}\"";
            // A missing remover is only logged, and Run continues with the next step.
            if (!File.Exists(CacheFolderRemover))
            {
                Program.Log.Error("File does not exist: [{0}]", CacheFolderRemover);
                return;
            }

            Program.Log.Info("Running [{0}] with attributes [{1}]", CacheFolderRemover, attr);
            
            var proc = new ProcessStartInfo(CacheFolderRemover, attr)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            // Runs the remover without a window and waits for it to finish; its exit code is
            // logged but not otherwise used.
            using (var p = new Process { StartInfo = proc, EnableRaisingEvents = true })
            {
                p.Start();
                p.WaitForExit();
                Program.Log.Info("CacheFolderRemover exit code: [{0}]", p.ExitCode);
            }

            Thread.Sleep(2000);
        }

        private IReadOnlyCollection<string> GetFilesForDeletion()
        {
            // Every name in this list is resolved under the install folder.
            var files = new List<string>(new[]
                                         {
                                             dbConfigFileName, 
                                             dbConfigLdbFileName, 
                                             dbProtectFileName,
                                             dbProtectLdbFileName,
                                             dbTempProtectFileName,
                                             dbTempProtectLdbFileName,
                                             "config.xml", 
                                             "sosuploadagent.exe.config", 
                                             "ObraLio.Service.exe.config",
                                             "System.Data.SQLite.dll", 
                                             "AsynchWSCall.dll", 
                                             "BackupEngine.ini",
                                             "session.xml", 
                                             "xd.exe", 
                                             "alphavss.common.dll", 
                                             "common.dll", 
                                             "jalderia.common.dll",
                                             "valsafen.sharedcontracts.dll", 
                                             "valsafen.sharedeverywhere.dll", 
                                             "sharpshell.dll", 
                                             "vallelin.exe",
                                             "srm.exe", 
                                             "Integration.TaskService.dll",
                                             "Integration.PInvoke.dll",
                                             "Microsoft.SqlServer.Dmf.Common.dll",
                                             "VALSAFEN.Operations.dll",
                                             "VALSAFEN.SharedEverywhere.dll"
                                         }.Select(item=>Path.Combine(appPath, item)));

            // These are outside the install folder but belong to the app: the shared config,
            // ValleLin.exe.config, the SQLite databases and the remover executable itself.
            files.AddRange(new []
                {
                    Path.Combine(GetAppFolderInCommonApplicationDataFolder(), "config.xml"),
                    ValleLinConfig.FilePath,
                    SQLiteDBPath,
                    SQLiteDBRecoverPath,
                    CacheFolderRemover
                }
            );

            return files;
        }

        /// <summary>
        /// A relative DefaultRecoveryFolder value is placed under the user's Documents folder;
        /// Path.Combine returns an absolute value unchanged.
        /// </summary>
        private string GetDefaultRecoveryFolder()
        {
            var folder = ValleLinConfig.GetValue<string>("DefaultRecoveryFolder");

            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folder);

            return folder;
        }

        /// <summary>
        /// Resolves DefaultLocalBackupFolder by the same rule as GetDefaultRecoveryFolder.
        /// </summary>
        private string GetDefaultLocalBackupFolder()
        {
            var folder = ValleLinConfig.GetValue<string>("DefaultLocalBackupFolder");

            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folder);

            return folder;
        }

        /// <summary>
        /// Collects per-user folders from every *.Settings.xml file in the common application data
        /// folder. Backup and recovery folders are marked IfEmpty so user data is kept, while temp,
        /// cache and packages are DeleteAlways. Empty values are dropped by FoldersCollection.Add,
        /// and a missing folder or a listing failure gives fewer or no entries.
        /// </summary>
        private FoldersCollection GetAllFoldersFromUsersConfig()
        {
            var folders = new FoldersCollection();

            if (!Directory.Exists(GetAppFolderInCommonApplicationDataFolder())) return folders;

            var files = new string[0];
            try
            {
                files = Directory.GetFiles(GetAppFolderInCommonApplicationDataFolder(), "*.Settings.xml");
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }

            foreach (var f in files)
            {
                var configFile = new XmlFile(f, Program.Log);
                folders.Add(configFile.GetValue<string>("FolderLocalBackup"), DeleteCondition.IfEmpty);
                folders.Add(configFile.GetValue<string>("FolderRecovery"), DeleteCondition.IfEmpty);
                folders.Add(configFile.GetValue<string>("FolderTemp"), DeleteCondition.DeleteAlways);
                folders.Add(configFile.GetValue<string>("FolderCache"), DeleteCondition.DeleteAlways);
                folders.Add(configFile.GetValue<string>("FolderPackages"), DeleteCondition.DeleteAlways);
            }

            return folders;
        }

        /// <summary>
        /// Computed on the first call and cached in appCommonDataFolder. Example: company X and
        /// caption Y give CommonApplicationData\X\Y; without a company the result is
        /// CommonApplicationData\Y.
        /// </summary>
        private string GetAppFolderInCommonApplicationDataFolder()
        {
            if (string.IsNullOrEmpty(appCommonDataFolder))
            {
                appCommonDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                
                if(!string.IsNullOrEmpty(_companyName)) 
                    appCommonDataFolder = Path.Combine(appCommonDataFolder, _companyName, ValleLinConfig.GetValue<string>("ApplicationCaption"));
                else
                    appCommonDataFolder = Path.Combine(appCommonDataFolder, ValleLinConfig.GetValue<string>("ApplicationCaption"));
            }

            return appCommonDataFolder;
        }

        /// <summary>
        /// Returns the per-user roaming and local application data folders named by
        /// ApplicationCaption, both marked DeleteAlways.
        /// </summary>
        private FoldersCollection GetAppFoldersInLocalApplicationDataFolder()
        {
            var folders = new FoldersCollection();
            folders.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ValleLinConfig.GetValue<string>("ApplicationCaption")), DeleteCondition.DeleteAlways);
            folders.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ValleLinConfig.GetValue<string>("ApplicationCaption")), DeleteCondition.DeleteAlways);

            return folders;
        }

        /// <summary>
        /// Expands %ALLUSERSPROFILE% into a 255-character buffer and appends the ApplicationCaption
        /// folder.
        /// </summary>
        private string GetAppFolderInAllUsersFolder()
        {
            var sb = new StringBuilder(255);
            ExpandEnvironmentStrings("%ALLUSERSPROFILE%", sb, 255);

            return Path.Combine(sb.ToString(), ValleLinConfig.GetValue<string>("ApplicationCaption"));
        }

        /// <summary>
        /// A missing folder counts as empty.
        /// </summary>
        private static bool DirectoryHasFilesOrFolders(string folder)
        {
            if (!Directory.Exists(folder)) return false;

            return Directory.GetFileSystemEntries(folder).Length != 0;
        }

        #region Paths

        private string SQLiteDBPath => Path.Combine(GetAppFolderInCommonApplicationDataFolder(), dbStorageFileName);
        private string SQLiteDBRecoverPath => Path.Combine(GetAppFolderInCommonApplicationDataFolder(), dbRecoverFileName);

        private string CacheFolderRemover => Path.Combine(appPath, cacheFolderRemoverFileName);

        #endregion

        /// <summary>
        /// True once any path has been queued for deletion at reboot; Program uses it to decide
        /// whether to offer a restart.
        /// </summary>
        public bool HasScheduledForDeleteFiles => entriesToDeleteOnStartup.Count > 0;

        /// <summary>
        /// Queues the path for deletion at the next restart. Only successful calls are recorded,
        /// and SetLastError on the import is what makes the logged Win32 error code available.
        /// </summary>
        private void DeleteOnStartup(string fname)
        {
            Program.Log.Debug("Delete [{0}] on startup", fname);

            if (!MoveFileEx(fname, null, MOVEFILE_DELAY_UNTIL_REBOOT))
            {
                Program.Log.Error("Failed to delete [{0}] on startup (Win32Error = {1})!", fname, Marshal.GetLastWin32Error());
            }
            else
            {
                entriesToDeleteOnStartup.Add(fname);
            }
        }
        
        /// <summary>
        /// The key is removed from both the 32-bit and the 64-bit registry views, which are
        /// separate trees on 64-bit Windows. The existence check comes first because
        /// DeleteSubKeyTree throws for a missing key. Any other exception here is not caught and
        /// ends Run before steps 8 and 9.
        /// </summary>
        private void DeleteValsafenRegistryKey()
        {
            using (var key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var rKey = key32.OpenSubKey(@"SOFTWARE\VALSAFEN"))
                {
                    if (rKey != null)
                    {
                        key32.DeleteSubKeyTree(@"SOFTWARE\VALSAFEN");
                    }
                }
            }
            
            using (var key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (var rKey = key64.OpenSubKey(@"SOFTWARE\VALSAFEN"))
                {
                    if (rKey != null)
                    {
                        key64.DeleteSubKeyTree(@"SOFTWARE\VALSAFEN");
                    }
                }
            }
        }
    }
}
