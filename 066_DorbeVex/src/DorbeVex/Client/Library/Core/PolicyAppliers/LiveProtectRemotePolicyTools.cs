/*
 * Stores a per-account integer fingerprint of a backup policy as text under the common application
 * data folder, computes that fingerprint by walking the policy object graph, and adds scanner
 * filters from a sectioned debug text file to policies whose name contains a marker.
 * TryGetSavedHash and SaveHash share one static lock, so a read and a write in this process never
 * interleave on a file. Any failure while reading is reported as false rather than thrown.
 * ComputerHash delegates to ProcessItem, which folds leaf values into a running total in walk
 * order. AddLiveProtectDebugInfo changes the policy object it is given.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Settings;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    using System;
    using System.Linq;
    using VALSAFEN.Contracts.Pelnotia.BackupPolicy;

    /// <exclude/>
    public static class LiveProtectRemotePolicyTools
    {
        /// <summary>
        /// Guards both reading and writing of the hash files, but only within this process.
        /// </summary>
        private static readonly object FileLocker = new object ();
        /// <summary>
        /// Returns false with hash set to 0 when the file is missing, when its text is not an
        /// integer, or when anything throws.
        /// </summary>
        public static bool TryGetSavedHash(string accountName, out int hash)
        {
            // The guard sits outside the try, so whatever it raises reaches the caller instead of
            // becoming false.
            Guard.AgainstNullOrEmpty(accountName, nameof(accountName));

            var ret = false;
            hash = 0;

            try
            {
                var fileName = GetFileNameForSavedHash(accountName);

                lock (FileLocker)
                {
                    if (File.Exists(fileName))
                    {
                        using (var reader = File.OpenText(fileName))
                        {
                            // The whole file is parsed at once; int.TryParse with default styles
                            // accepts surrounding whitespace and sets hash to 0 on failure.
                            ret = int.TryParse(reader.ReadToEnd(), out hash);
                        }
                    }
                }
            }
            catch
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Unlike the read, nothing here is caught, so a failure to create the folder or write the
        /// file reaches the caller.
        /// </summary>
        public static void SaveHash(string accountName, int hash)
        {
            Guard.AgainstNullOrEmpty(accountName, nameof(accountName));
            var fileName = GetFileNameForSavedHash(accountName);
            lock (FileLocker)
            {
                // The cache folder is created on the first save, so callers need no setup step.
                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(GetFolderPathForRemotePolicyCaches()))
                {
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(GetFolderPathForRemotePolicyCaches());
                }

                // FileMode.Create truncates an existing file, so each account's file holds only
                // the latest hash.
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                using (var writer = new StreamWriter(fileStream))
                {
                    writer.Write(hash);
                }
            }
        }

        /// <summary>
        /// Fingerprint of the whole policy, built by combining in order the hash codes of every leaf
        /// value found by walking its readable public properties.
        /// </summary>
        public static int ComputerHash(AccountBackupPolicyInfo info)
        {
            // A null policy matches no case in ProcessItem, so it yields 0.
            var ret = 0;

            ProcessItem(info, ref ret);
            return ret;
        }

        /// <summary>
        /// Leaves are combined in walk order, so equal values do not cancel and swapping two values
        /// changes the result.
        /// </summary>
        private static void ProcessItem(object t, ref int totalHashCode)
        {
            switch (true)
            {
                // Strings and value types are leaves; each leaf is folded into the total by
                // multiply-and-add, so both order and repeated values affect the result.
                case true when t is string || t is ValueType:
                {
                    // With leaf hashes h1 then h2 the total becomes (0*31+h1)*31+h2; unchecked
                    // lets large totals wrap instead of throwing.
                    totalHashCode = unchecked(totalHashCode * 31 + t.GetHashCode());
                    break;
                }
                // Strings are also IEnumerable, but the earlier case catches them first, so they
                // are hashed whole and not per character.
                case true when t is System.Collections.IEnumerable collection:
                {
                    foreach (var obj in collection)
                    {
                        // An empty collection adds nothing, so it hashes the same as a null value.
                        ProcessItem(obj, ref totalHashCode);
                    }

                    break;
                }
                // Null values match no case and add nothing to the total.
                case true when t != null:
                {
                    var complexObject = t;
                    var properties = complexObject
                        .GetType()
                        .GetProperties()
                        .Where(y => y.CanRead);
                    foreach (var property in properties)
                    {
                        var valueOfPropObj = property.GetValue(complexObject);
                        ProcessItem(valueOfPropObj, ref totalHashCode);
                    }

                    break;
                }
            }
        }

        private static string GetFolderPathForRemotePolicyCaches()
        {
            return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "LiveProtectPolicies");
        }

        private static string GetFileNameForSavedHash(string accountName)
        {
            return Path.Combine(GetFolderPathForRemotePolicyCaches(), accountName + ".txt");
        }

        /// <summary>
        /// Policies that are null or whose name lacks the marker are left untouched.
        /// </summary>
        public static void AddLiveProtectDebugInfo(AccountBackupPolicyInfo info)
        {
            if (info == null || !info.PolicyName.Contains("[LIVE]"))
            {
                return;
            }

            // This flag is set even when the debug file does not exist.
            info.LiveProtectWholeBackupSet = true;
            var fileName = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "LiveProtectDebug.txt");

            if (!File.Exists(fileName))
            {
                return;
            }

            // Section headers are matched after trimming and without regard to case.
            var excludeFilesTitle = "[excludeFiles]";
            var excludeFoldersTitle = "[excludeFolders]";
            var cloudExcludeTitle = "[cloudExcludeFolders]";
            var cloudBackupTitle = "[cloudBackupFolders]";

            var excludeFiles = new StringBuilder();
            var excludeFolders = new StringBuilder();
            var includeFiles = new StringBuilder();
            var includeFolders = new StringBuilder();

            using (var sr = File.OpenText(fileName))
            {
                // Stays null until the first header, so lines before any header are dropped.
                StringBuilder curSb = null;
                while (!sr.EndOfStream)
                {
                    var input = sr.ReadLine()?.Trim();
                    if (excludeFilesTitle.Equals(input, StringComparison.OrdinalIgnoreCase))
                    {
                        curSb = excludeFiles;
                        continue;
                    }

                    if (excludeFoldersTitle.Equals(input, StringComparison.OrdinalIgnoreCase))
                    {
                        curSb = excludeFolders;
                        continue;
                    }

                    // Lines under the cloud backup header fill the include-folders list, and lines
                    // under the cloud exclude header fill the include-files list.
                    if (cloudBackupTitle.Equals(input, StringComparison.OrdinalIgnoreCase))
                    {
                        curSb = includeFolders;
                        continue;
                    }

                    if (cloudExcludeTitle.Equals(input, StringComparison.OrdinalIgnoreCase))
                    {
                        curSb = includeFiles;
                        continue;
                    }

                    if (curSb != null && !string.IsNullOrWhiteSpace(input))
                    {
                        // Entries end with a semicolon, so the lines C:\a and C:\b produce
                        // "C:\a;C:\b;". A repeated header appends to the same list.
                        curSb.Append(input).Append(';');
                    }
                }
            }

            // Any filters already on the policy are replaced, and the mode starts at the enum
            // default.
            info.ScannerFileFilters = new ScannerFileFilters {Mode = default(ScannerFileFiltersMode)};

            var ff = info.ScannerFileFilters;
            ff.ExcludeFiles = excludeFiles.ToString();
            ff.ExcludeFolders = excludeFolders.ToString();
            ff.IncludeFiles = includeFiles.ToString();
            ff.IncludeFolders = includeFolders.ToString();
            // Include lists take priority. If both include and exclude lists are set, the mode is
            // IncludeItemsOnly and the exclude strings are still stored. If no list is set, the
            // mode stays at the default.
            if (ff.IncludeFiles.IsSet() || ff.IncludeFolders.IsSet())
            {
                ff.Mode = ScannerFileFiltersMode.IncludeItemsOnly;
            }
            else if (ff.ExcludeFiles.IsSet() || ff.ExcludeFolders.IsSet())
            {
                ff.Mode = ScannerFileFiltersMode.ExcludeItems;
            }
        }
    }
}
