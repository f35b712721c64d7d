/*
 * Builds, saves and reloads one user's smart scanner settings in three tables keyed by the account
 * login. Both New overloads and Load start from the same five default accumulators (documents,
 * images, music, videos, custom), sized from application settings, and add a computed set of
 * default folder exclusions. Load then overrides these defaults with the rows Save last wrote and
 * returns null when no master row exists, so callers can fall back to New. Save deletes all of the
 * user's rows before inserting the current state and writes nothing for a NullAccount.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.IO;
using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class ScanSettingsRepository
    {
        private readonly Account account;
        protected readonly IDatabase db;
        /// <summary>
        /// The login is captured once at construction. Every query filters by it, so one instance
        /// only reads and writes that user's rows.
        /// </summary>
        private readonly string username;

        /// <summary>
        /// A null account or db throws ArgumentNullException before any field is set.
        /// </summary>
        public ScanSettingsRepository(Account account, IDatabase db)
        {
            if (account == null) throw new ArgumentNullException("account");
            if (db == null) throw new ArgumentNullException("db");

            username = account.Login;
            this.account = account;
            this.db = db;
        }

        #region Smart Scanner methods

        /// <summary>
        /// Creates a new SmartScannerSettings with the default settings for the current account.
        /// </summary>
        public SmartScannerSettings New()
        {
            var personalFolders = FolderHelper.GetPersonalFolders();
            return CreateSmartScannerSettings(personalFolders);
        }

        /// <summary>
        /// Creates a new SmartScanner with the default settings for the current account and sets the folders to use.
        /// </summary>
        public SmartScannerSettings New(IEnumerable<string> personalFolders)
        {
            return CreateSmartScannerSettings(personalFolders);
        }

        /// <summary>
        /// Produces the defaults: all five accumulators enabled, default folder exclusions applied,
        /// and tmp, temp and log file types excluded. Exactly one of DoNotScan or ScanAll is set,
        /// chosen by ApplicationSettings.DoNotScanByDefault.
        /// </summary>
        private SmartScannerSettings CreateSmartScannerSettings(IEnumerable<string> personalFolders)
        {
            SmartScannerAccumulator Doc = NewDoc(ApplicationSettings.DocumentsSizeLimits);
            SmartScannerAccumulator Img = NewImg(ApplicationSettings.ImagesSizeLimits);
            SmartScannerAccumulator Music = NewMusic(ApplicationSettings.MusicSizeLimits);
            SmartScannerAccumulator Video = NewVideo(ApplicationSettings.VideoSizeLimits);
            SmartScannerAccumulator Custom = NewCustomAccumulator();

            var smartScannerSettings = new SmartScannerSettings(Doc, Img, Music, Video, Custom, personalFolders);
            smartScannerSettings.Exclude(DefaultExclusions());
            // This is the same default string Load applies when the stored excludeFileTypes column
            // is null.
            smartScannerSettings.ExcludeFileTypesString = "tmp; temp; log";

            if (ApplicationSettings.DoNotScanByDefault)
            {
                smartScannerSettings.DoNotScan = true;
            }
            else
            {
                smartScannerSettings.ScanAll = true;
            }

            return smartScannerSettings;
        }

        /// <summary>
        /// Element 0 is the minimum and element 1 the maximum size, so the limits array needs at
        /// least two entries or indexing throws. The same holds for the image, music, video and
        /// custom builders.
        /// </summary>
        private static SmartScannerAccumulator NewDoc(SharedEverywhere.FileSize[] docSizes)
        {
            return new SmartScannerAccumulator("Documents")
            {
                FilterFileExtension = new FilterExtension(ApplicationSettings.DocumentExtensions),
                FilterFileSize = new FilterSize(docSizes[0], docSizes[1]),
                Enabled = true
            };
        }

        private static SmartScannerAccumulator NewImg(SharedEverywhere.FileSize[] imgSizes)
        {
            return new SmartScannerAccumulator("Images")
            {
                FilterFileExtension = new FilterExtension(ApplicationSettings.ImageExtensions),
                FilterFileSize = new FilterSize(imgSizes[0], imgSizes[1]),
                Enabled = true
            };
        }

        private static SmartScannerAccumulator NewMusic(SharedEverywhere.FileSize[] musicSizes)
        {
            return new SmartScannerAccumulator("Music")
            {
                FilterFileExtension = new FilterExtension(ApplicationSettings.MusicExtensions),
                FilterFileSize = new FilterSize(musicSizes[0], musicSizes[1]),
                Enabled = true
            };
        }

        private static SmartScannerAccumulator NewVideo(SharedEverywhere.FileSize[] videoSizes)
        {
            return new SmartScannerAccumulator("Videos")
            {
                FilterFileExtension = new FilterExtension(ApplicationSettings.VideoExtensions),
                FilterFileSize = new FilterSize(videoSizes[0], videoSizes[1]),
                Enabled = true
            };
        }

        /// <summary>
        /// Unlike the four media accumulators, the custom one filters on an array holding one empty
        /// string, and its size range comes from CustomSizeLimits.
        /// </summary>
        private SmartScannerAccumulator NewCustomAccumulator()
        {
            var customSizes = ApplicationSettings.CustomSizeLimits;
            return new SmartScannerAccumulator("Custom")
            {
                FilterFileExtension = new FilterExtension(new string[] { string.Empty }),
                FilterFileSize = new FilterSize(customSizes[0], customSizes[1]),
                Enabled = true
            };
        }

        /// <summary>
        /// Saves the state of a smart scanner settings.
        /// </summary>
        public void Save(SmartScannerSettings settings)
        {
            // Settings for a NullAccount are never persisted, and no delete runs either.
            if (account is NullAccount)
                return;

            // All of this user's rows are removed from the three tables first, so the inserts
            // below form a full replacement instead of adding duplicates next to old rows.
            db.ExecuteNonQuery("DELETE FROM scan_settings WHERE username = ?", username);
            db.ExecuteNonQuery("DELETE FROM scan_selectedFilters WHERE username = ?", username);
            db.ExecuteNonQuery("DELETE FROM scan_excludedItems WHERE username = ?", username);

            #region Insert the SmartScannerSettings 'master' object

            // Folders are joined with '|', which Load splits on; for example C:\Docs and D:\Work
            // are stored as "C:\Docs|D:\Work".
            string folders = string.Join("|", settings.PersonalAndAdditionalFolders);
            db.ExecuteNonQuery("INSERT INTO scan_settings(username, scanAllVolumes, foldersToScan, excludeFileTypes, doNotScan, customFileTypes) VALUES (?, ?, ?, ?, ?, ?)",
                username, settings.ScanAll, folders, settings.ExcludeFileTypesString, settings.DoNotScan, settings.CustomFileTypesString);

            #endregion Insert the SmartScannerSettings 'master' object

            #region Insert all SmartScannerAccumulators

            // One row is written per accumulator, with size value and unit stored in separate
            // columns. Units are written by enum name, and Load parses them back ignoring case.
            foreach (SmartScannerAccumulator accumulator in settings.Accumulators())
            {
                db.ExecuteNonQuery("INSERT INTO scan_selectedFilters(username, name, minSizeValue, maxSizeValue, isEnabled, minSizeUnit, maxSizeUnit) VALUES (?, ?, ?, ?, ?, ?, ?)",
                    username, accumulator.Name, accumulator.FilterFileSize.MinSize.Size, accumulator.FilterFileSize.MaxSize.Size, accumulator.Enabled, accumulator.FilterFileSize.MinSize.Unit.ToString(), accumulator.FilterFileSize.MaxSize.Unit.ToString());
            }

            #endregion Insert all SmartScannerAccumulators

            #region Insert given file excluded items

            // Files and folders share scan_excludedItems and are told apart by the isFolder flag,
            // which Load uses to route each row.
            foreach (string excludeFile in settings.ExcludeFiles)
            {
                db.ExecuteNonQuery("INSERT INTO scan_excludedItems(username, itemPath, isFolder) VALUES (?, ?, ?)",
                    username, excludeFile, false);
            }

            #endregion Insert given file excluded items
            #region Insert given folder excluded items

            foreach (string excludeFolder in settings.ExcludeFolders)
            {
                db.ExecuteNonQuery("INSERT INTO scan_excludedItems(username, itemPath, isFolder) VALUES (?, ?, ?)",
                    username, excludeFolder, true);
            }

            #endregion Insert given folder excluded items
        }

        /// <summary>
        /// Loads the state of a  smart scanner settings.
        /// </summary>
        /// <returns>Returns null if it doesn't have information.</returns>
        public SmartScannerSettings Load(bool addPersonalFoldersOfCurrentWindowsUser = false)
        {
            // When no master row exists, null is returned before the filter and exclusion tables
            // are queried.
            DatabaseRow row = db.ExecuteQueryOne("SELECT * FROM scan_settings WHERE username = ?", username);

            if (row == null)
                return null;

            IReadOnlyCollection<DatabaseRow> filterRows = db.ExecuteQuery("SELECT * FROM scan_selectedFilters WHERE username = ?", username);
            // Defaults are built first, so any accumulator without a stored row keeps its default
            // size limits and enabled state.
            SmartScannerAccumulator Doc = NewDoc(ApplicationSettings.DocumentsSizeLimits);
            SmartScannerAccumulator Img = NewImg(ApplicationSettings.ImagesSizeLimits);
            SmartScannerAccumulator Music = NewMusic(ApplicationSettings.MusicSizeLimits);
            SmartScannerAccumulator Video = NewVideo(ApplicationSettings.VideoSizeLimits);
            SmartScannerAccumulator Custom = NewCustomAccumulator();

            #region Load all SmartScannerAccumulators

            // Each stored row rebuilds its accumulator from scratch. Only the sizes and the
            // enabled flag come from the database; extensions come from current application
            // settings through GetExtensionsByName. For example, a Documents row with isEnabled
            // false replaces Doc with a disabled accumulator using the document extensions.
            foreach (DatabaseRow filterRow in filterRows)
            {
                var accumName = (string)filterRow["name"];
                // Values go through ToString and ulong.Parse, so any integer column type loads; a
                // negative or non-numeric value throws.
                var minSizeValue = ulong.Parse(filterRow["minSizeValue"].ToString());
                // Enum.Parse with true ignores case, so "mb" and "MB" both load, while an unknown
                // unit name throws ArgumentException.
                var minSizeUnit = (SizeUnit)Enum.Parse(typeof (SizeUnit), ((string)filterRow["minSizeUnit"]), true);
                var maxSizeValue = ulong.Parse(filterRow["maxSizeValue"].ToString());
                var maxSizeUnit = (SizeUnit)Enum.Parse(typeof (SizeUnit), ((string)filterRow["maxSizeUnit"]), true);

                var minFileSize = new SharedEverywhere.FileSize(minSizeValue, minSizeUnit);
                var maxFileSize = new SharedEverywhere.FileSize(maxSizeValue, maxSizeUnit);

                var accumulator = new SmartScannerAccumulator(accumName)
                {
                    FilterFileExtension = new FilterExtension(GetExtensionsByName(accumName)),
                    FilterFileSize = new FilterSize(minFileSize, maxFileSize),
                    Enabled = Convert.ToBoolean(filterRow["isEnabled"])
                };

                // A row whose name matches none of these cases is built and then dropped.
                switch (accumName)
                {
                    case "Documents":
                        Doc = accumulator;
                        break;
                    case "Images":
                        Img = accumulator;
                        break;
                    case "Music":
                        Music = accumulator;
                        break;
                    case "Videos":
                        Video = accumulator;
                        break;
                    case "Custom":
                        Custom = accumulator;
                        break;
                }
            }

            #endregion Load all SmartScannerAccumulators
            Custom = Custom ?? NewCustomAccumulator();

            // Personal folders are fetched only when no folder list was ever stored or the caller
            // asks for them. Otherwise null is passed, and the stored list added further down
            // decides the folders.
            string[] personalFolders = ((row["foldersToScan"] == DBNull.Value) || (addPersonalFoldersOfCurrentWindowsUser))
                ? FolderHelper.GetPersonalFolders() : null;

            var smartScannerSettings = new SmartScannerSettings(Doc, Img, Music, Video, Custom, personalFolders);
            // Default exclusions are recomputed from the current environment and the cache table
            // on every load.
            smartScannerSettings.Exclude(DefaultExclusions());

            IReadOnlyCollection<DatabaseRow> excludeRows = db.ExecuteQuery("SELECT * FROM scan_excludedItems WHERE username = ?", username);
            smartScannerSettings.ScanAll = Convert.ToBoolean(row["scanAllVolumes"]);
            // ScanJustPersonal has no column of its own; it is always the opposite of the stored
            // scanAllVolumes.
            smartScannerSettings.ScanJustPersonal = !smartScannerSettings.ScanAll;
            smartScannerSettings.DoNotScan = Convert.ToBoolean(row["doNotScan"]);

            #region Load excluded files and folders

            foreach (DatabaseRow excludeRow in excludeRows)
            {
                if (Convert.ToBoolean(excludeRow["isFolder"]))
                {
                    var excludedFolder = (string)excludeRow["itemPath"];
                    // Stored folder exclusions are applied with ExcludeFolderByForce, while file
                    // exclusions below go through ExcludeFile.
                    smartScannerSettings.ExcludeFolderByForce(excludedFolder);
                }
                else
                {
                    smartScannerSettings.ExcludeFile((string)excludeRow["itemPath"]);
                }
            }

            #endregion Load excluded files and folders

            #region Load customized personal folders

            // A null column is treated as an empty list. RemoveEmptyEntries then drops blanks, so
            // "A||B|" yields A and B.
            string personalFoldersCustomized = string.Empty;
            if (row["foldersToScan"] != DBNull.Value)
            {
                personalFoldersCustomized = (string)row["foldersToScan"];
            }

            var foldersToInclude = personalFoldersCustomized.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var personalFolder in foldersToInclude)
            {
                smartScannerSettings.IncludePersonalFolder(personalFolder);
            }
            #endregion Load customized personal folders

            #region Load file types

            // The default is set first, so a null excludeFileTypes column falls back to the same
            // value New uses. customFileTypes has no such default and stays as the constructor
            // left it when its column is null.
            smartScannerSettings.ExcludeFileTypesString = "tmp; temp; log";
            if (!row.IsNull("excludeFileTypes"))
            {
                smartScannerSettings.ExcludeFileTypesString = (string)row["excludeFileTypes"];
            }

            if (!row.IsNull("customFileTypes"))
            {
                smartScannerSettings.CustomFileTypesString = (string)row["customFileTypes"];
            }
            #endregion Load file types

            return smartScannerSettings;
        }

        /// <summary>
        /// Any unlisted name gets an empty extension array. A stored Custom row gets an empty array
        /// too, unlike the one-empty-string array NewCustomAccumulator builds.
        /// </summary>
        private string[] GetExtensionsByName(string name)
        {
            switch (name)
            {
                case "Documents":
                    return ApplicationSettings.DocumentExtensions;
                case "Images":
                    return ApplicationSettings.ImageExtensions;
                case "Music":
                    return ApplicationSettings.MusicExtensions;
                case "Videos":
                    return ApplicationSettings.VideoExtensions;
                case "Custom":
                    return new string[] {};
                default:
                    return new string[] {};
            }
        }
        #region Default exclusions

        /// <summary>
        /// Builds a case-insensitive set of folders to exclude. It starts with the parent directory
        /// of each distinct path in tbl_cache, then adds fixed system and application folders with
        /// trailing separators removed. The dictionary serves only as a set; every value is null.
        /// </summary>
        private IEnumerable<string> DefaultExclusions()
        {
            Dictionary<string, object> exclusions = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            var serverFolderRows = db.ExecuteQuery("SELECT DISTINCT tCachefpath FROM tbl_cache");

            foreach (DatabaseRow serverRow in serverFolderRows)
            {
                // GetDirectoryName returns null for a root path, which is skipped; for example
                // C:\Data\file.db contributes C:\Data.
                string folder = Path.GetDirectoryName((string)serverRow["tCachefpath"]);

                if (folder != null && !exclusions.ContainsKey(folder))
                    exclusions.Add(folder, null);
            }

            // Environment variables that are unset give null entries, and the loop below skips
            // null and empty values.
            string[] valsafenExclusions = new string[]
            {
                Path.GetTempPath(),                                         // %LocalAppData%\Local\Temp
                Environment.GetEnvironmentVariable("ProgramFiles(x86)"),    // %SystemDrive%\Program Files (x86) or %SystemDrive%\Program Files
                Environment.GetEnvironmentVariable("ProgramW6432"),         // %SystemDrive%\Program Files
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),          // %SystemDrive%\Program Files
                Environment.GetFolderPath(Environment.SpecialFolder.InternetCache),         // %SystemDrive%\Users\Admin\AppData\Local\Microsoft\Windows\INetCache
                Environment.GetEnvironmentVariable("SystemRoot"),           // %SystemDrive%\Windows
                account.Settings.FolderCache,                               // %ProgramData%\VALSAFEN\cache\{username}
                account.Settings.FolderTemp,                                // %ProgramData%\VALSAFEN\temp\RamFolder
                ApplicationSettings.LogsFolder,                             // %ProgramData%\VALSAFEN\logs
                ApplicationSettings.ApplicationFolder,                      // %ProgramData%\VALSAFEN
                ApplicationSettings.CommonApplicationDataFolder,            // %ProgramData%
            };

            foreach (string valsafenExclusion in valsafenExclusions)
            {
                if (string.IsNullOrEmpty(valsafenExclusion))
                    continue;

                // Only the platform separator is trimmed, so C:\Temp\ and C:\Temp collapse into
                // one key, and a drive root such as C:\ becomes C:.
                string exclusion = valsafenExclusion.TrimEnd(Path.DirectorySeparatorChar);

                // Because keys ignore case, folders reported by several sources, such as Program
                // Files from both the environment variable and GetFolderPath, are kept once.
                if (!exclusions.ContainsKey(exclusion))
                    exclusions.Add(exclusion, null);
            }

            // The keys are copied into a new array, so callers cannot change the set built here.
            List<string> list = new List<string>();
            list.AddRange(exclusions.Keys);
            return list.ToArray();
        }

        #endregion Default exclusions

        #endregion Smart Scanner methods
    }
}
