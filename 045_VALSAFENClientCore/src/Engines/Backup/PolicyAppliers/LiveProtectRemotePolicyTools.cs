/*
 * Decides whether a backup policy has changed by storing and comparing an integer fingerprint for
 * each account, and can rewrite a fetched policy's scanner file filters from a local text file.
 * The fingerprint is built by walking the policy object's readable properties recursively and
 * folding the hash codes of every string and value-type leaf. Saved fingerprints live as one text
 * file per account under the common application data folder, and reads and writes go through a
 * shared lock. The filter rewrite only runs for policies whose name contains a fixed marker
 * string.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using File = Alphaleonis.Win32.Filesystem.File;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public static class LiveProtectRemotePolicyTools
    {
        /// <summary>
        /// Shared by TryGetSavedHash and SaveHash so a read never sees a half-written file from
        /// another thread in this process.
        /// </summary>
        private static readonly object FileLock = new object();
        private static string FolderWithPolicyHashes => Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "PolicySupportingData");

        /// <summary>
        /// For account "alice" this gives PolicySupportingData\alice.policyHash.txt under the
        /// common application data folder.
        /// </summary>
        private static string GetFilePath(string accountName) => Path.Combine(FolderWithPolicyHashes, $"{accountName}.policyHash.txt");

        /// <summary>
        /// Returns false when the file is absent, its text is not an integer, or any exception
        /// occurs; hash is then 0, because TryParse also writes 0 on failure.
        /// </summary>
        public static bool TryGetSavedHash(string accountName, out int hash)
        {
            System.Guard.AgainstNullOrEmpty(accountName, nameof(accountName));
            bool successful = false;
            hash = 0;
            try
            {
                var policyFilePath = GetFilePath(accountName);
                lock (FileLock)
                {
                    if (File.Exists(policyFilePath))
                    {
                        using (StreamReader reader = File.OpenText(policyFilePath))
                        {
                            successful = int.TryParse(reader.ReadToEnd(), out hash);
                        }
                    }
                }
            }
            catch
            {
                // Every failure, including path or I/O errors, counts only as "no saved hash", so
                // callers can treat it like a first run.
                successful = false;
            }

            return successful;
        }

        /// <summary>
        /// Unlike the reader, this method catches nothing, so I/O errors reach the caller; the
        /// decimal text it writes is what TryGetSavedHash parses back.
        /// </summary>
        public static void SaveHash(string accountName, int hash)
        {
            System.Guard.AgainstNullOrEmpty(accountName, nameof(accountName));

            var policyFilePath = GetFilePath(accountName);
            lock (FileLock)
            {
                if (!Directory.Exists(FolderWithPolicyHashes))
                {
                    Directory.CreateDirectory(FolderWithPolicyHashes);
                }

                // FileMode.Create truncates an existing file, so only the latest hash is kept.
                using (var fileStream = new FileStream(policyFilePath, FileMode.Create))
                {
                    using (var sw = new StreamWriter(fileStream))
                    {
                        sw.Write(hash);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from 0, so a policy with no leaf values, or a null policy, yields 0.
        /// </summary>
        public static int ComputerHash(AccountBackupPolicyInfo info)
        {
            int hash = 0;
            ComputeHash(info, ref hash);
            return hash;
        }

        private static void ComputeHash(Object obj, ref int hash)
        {
            // Strings are tested before IEnumerable because a string is itself enumerable and
            // would otherwise be hashed char by char.
            if (obj is string || obj is ValueType)
            {
                // The first leaf sets the hash and each later leaf is XORed in: leaves 5 then 3
                // give 5, then 5 ^ 3 = 6.
                hash = hash == default(int) ? obj.GetHashCode() : hash ^ obj.GetHashCode();
                return;
            }

            var collection = obj as IEnumerable;
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    ComputeHash(item, ref hash);
                }

                return;
            }

            // A null leaf or property value adds nothing; other objects recurse into each readable
            // public property.
            if (obj != null)
            {
                var properties = obj.GetType().GetProperties();
                foreach (var item in properties.Where(it => it.CanRead))
                {
                    ComputeHash(item.GetValue(obj), ref hash);
                }
            }
        }

        /// <summary>
        /// Returns at once for a null policy or one whose name lacks the marker; otherwise it
        /// changes the policy in place.
        /// </summary>
        public static void AddLiveProtectDebugInfo(AccountBackupPolicyInfo info)
        {
            if(info == null || !info.PolicyName.Contains("894523324yudgdjs123"))
                return;

            // Whole-backup-set mode is turned on even when the filter file is missing.
            info.LiveProtectWholeBackupSet = true;
            var file = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "LiveProtectDEbugInfo.txt");
            if (!File.Exists(file))
                return;

            const string excludeFilesTag = "[ExcludeFiles]";
            const string excludeFoldersTag = "[ExcludeFolders]";
            const string includeFilesTag = "[IncludeFiles]";
            const string includeFoldersTag = "[IncludeFolders]";

            StringBuilder excludeFilesValue = new StringBuilder();
            StringBuilder excludeFoldersValue = new StringBuilder();
            StringBuilder includeFilesValue = new StringBuilder();
            StringBuilder includeFoldersValue = new StringBuilder();

            using (var reader = File.OpenText(file))
            {
                StringBuilder propertyValue = null;
                // Each trimmed line is either a section tag, matched case-insensitively, which
                // picks the builder for the lines that follow, or a value for the current section;
                // a tag that appears again appends to the same builder.
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine()?.Trim();
                    if (excludeFilesTag.Equals(line, StringComparison.OrdinalIgnoreCase))
                    {
                        propertyValue = excludeFilesValue;
                        continue;
                    }

                    if (excludeFoldersTag.Equals(line, StringComparison.OrdinalIgnoreCase))
                    {
                        propertyValue = excludeFoldersValue;
                        continue;
                    }

                    if (includeFoldersTag.Equals(line, StringComparison.OrdinalIgnoreCase))
                    {
                        propertyValue = includeFoldersValue;
                        continue;
                    }

                    if (includeFilesTag.Equals(line, StringComparison.OrdinalIgnoreCase))
                    {
                        propertyValue = includeFilesValue;
                        continue;
                    }

                    // Values before the first tag and blank lines are dropped.
                    if (propertyValue == null || string.IsNullOrWhiteSpace(line)) 
                        continue;

                    // A section of "C:\Temp" and "D:\Logs" becomes "C:\Temp;D:\Logs;".
                    propertyValue.Append(line).Append(";");
                }
            }

            info.ScannerFileFilters = new ScannerFileFilters
            {
                Mode = ScannerFileFiltersMode.NodeScanLevel,
            };
            var fileFilters = info.ScannerFileFilters;
            fileFilters.ExcludeFiles = excludeFilesValue.ToString();
            fileFilters.ExcludeFolders = excludeFoldersValue.ToString();
            fileFilters.IncludeFiles = includeFilesValue.ToString();
            fileFilters.IncludeFolders = includeFoldersValue.ToString();

            // Include lists win over exclude lists; with neither set, the mode stays
            // NodeScanLevel.
            if (fileFilters.IncludeFiles.IsSet() || fileFilters.IncludeFolders.IsSet())
            {
                fileFilters.Mode = ScannerFileFiltersMode.IncludeItemsOnly;
            }
            else if (fileFilters.ExcludeFiles.IsSet() || fileFilters.ExcludeFolders.IsSet())
            {
                fileFilters.Mode = ScannerFileFiltersMode.ExcludeItems;
            }
        }
    }
}
