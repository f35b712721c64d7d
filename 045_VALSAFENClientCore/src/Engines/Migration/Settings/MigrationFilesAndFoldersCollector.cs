/*
 * Gathers one login's backup selection and scanner settings from the local database into a single
 * settings document, stamped with the time, system name, product version and policy. Collect reads
 * the selection first, then the scanner row. The filter and exclusion queries run only when a
 * scanner row exists. Each query orders its rows, so the same data yields the same lists in the
 * same order.
 */
using System;
using System.Collections.Generic;
using Operations;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;


namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    public class MigrationFilesAndFoldersCollector
    {
        #region Read Statements

        /// <summary>
        /// Parameters are the login, a bit mask and the expected value; a row is kept when all mask
        /// bits are set in backupOptions.
        /// </summary>
        private const string SelectionSql =
            "\nSELECT entryPath, backupOptions, isExcluded\nFROM backupset\nWHERE username = ? AND (backupOptions & ?) = ?\nORDER BY entryPath, backupOptions, isExcluded";

        private const string ScannerSql =
            "\nSELECT scanAllVolumes, doNotScan, foldersToScan, excludeFileTypes, customFileTypes\nFROM scan_settings\nWHERE username = ?";

        private const string FiltersSql =
            "\nSELECT name, isEnabled, minSizeValue, minSizeUnit, maxSizeValue, maxSizeUnit\nFROM scan_selectedFilters\nWHERE username = ?\nORDER BY name";

        private const string ExclusionsSql =
            "\nSELECT itemPath, isFolder\nFROM scan_excludedItems\nWHERE username = ?\nORDER BY itemPath, isFolder";

        // The client stores the folders in one column, separated by '|'.
        private const char FoldersSeparator = '|';

        #endregion

        private readonly IDatabase _db;
        private readonly string _productVersion;

        /// <summary>
        /// Both arguments are optional: a null db sends every query to the configured default
        /// database, and a null version takes the application version.
        /// </summary>
        public MigrationFilesAndFoldersCollector(IDatabase db = null, string productVersion = null)
        {
            _db = db;
            _productVersion = productVersion ?? ApplicationSettings.Version.ToString();
        }

        /// <summary>
        /// Resolved on each access, so the default database is not cached by this collector.
        /// </summary>
        private IDatabase Db => _db ?? Client.Core.DB.DB.Config();

        public MigrationFilesAndFoldersSettings Collect(
            string login,
            string systemName,
            MigrationPolicyPresence policy)
        {
            // Both values are checked before any query runs.
            Guard.AgainstNullOrEmpty(login, nameof(login));
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));

            return new MigrationFilesAndFoldersSettings
            {
                CollectedUtc = DateTime.UtcNow,
                SystemName = systemName,
                ProductVersion = _productVersion,
                Login = login,
                Policy = policy,
                Selection = ReadSelection(login),
                Scanner = ReadScanner(login),
            };
        }

        // Only the backup set entries that carry the file, folder or volume option.
        private List<MigrationBackupsetEntry> ReadSelection(string login)
        {
            var entries = new List<MigrationBackupsetEntry>();
            // The same mask is passed as mask and as expected value, so for example options 3 are
            // kept and options 2 are dropped.
            const long fileFolderOrVolum = 1L;

            foreach (var row in Db.ExecuteQuery(SelectionSql, login, fileFolderOrVolum, fileFolderOrVolum))
            {
                entries.Add(new MigrationBackupsetEntry
                {
                    Path = row.As<string>("entryPath"),
                    Options = row.As<BackupOption>("backupOptions"),
                    IsExcluded = row.As<bool>("isExcluded"),
                });
            }

            return entries;
        }

        // One row per account; null when the account has no scanner settings.
        private MigrationScannerSettings ReadScanner(string login)
        {
            // With no scanner row, the result is null and neither filters nor exclusions are
            // queried.
            var row = Db.ExecuteQueryOne(ScannerSql, login);

            if (row == null)
            {
                return null;
            }

            // FoldersToScan is the stored column split on the separator; the file type columns and
            // size units are kept as stored text.
            return new MigrationScannerSettings
            {
                ScanAllVolumes = row.As<bool>("scanAllVolumes"),
                DoNotScan = row.As<bool>("doNotScan"),
                FoldersToScan = Split(row.As<string>("foldersToScan")),
                ExcludeFileTypes = row.As<string>("excludeFileTypes"),
                CustomFileTypes = row.As<string>("customFileTypes"),
                Filters = ReadFilters(login),
                ExcludedItems = ReadExclusions(login),
            };
        }

        /// <summary>
        /// Filters come back ordered by name, with size values and units copied without conversion.
        /// </summary>
        private List<MigrationScannerFilter> ReadFilters(string login)
        {
            var filters = new List<MigrationScannerFilter>();

            foreach (var row in Db.ExecuteQuery(FiltersSql, login))
            {
                filters.Add(new MigrationScannerFilter
                {
                    Name = row.As<string>("name"),
                    Enabled = row.As<bool>("isEnabled"),
                    MinSize = row.As<long>("minSizeValue"),
                    MinSizeUnit = row.As<string>("minSizeUnit"),
                    MaxSize = row.As<long>("maxSizeValue"),
                    MaxSizeUnit = row.As<string>("maxSizeUnit"),
                });
            }

            return filters;
        }

        /// <summary>
        /// Exclusions come back ordered by path and then by the folder flag.
        /// </summary>
        private List<MigrationScannerExclusion> ReadExclusions(string login)
        {
            var exclusions = new List<MigrationScannerExclusion>();

            foreach (var row in Db.ExecuteQuery(ExclusionsSql, login))
            {
                exclusions.Add(new MigrationScannerExclusion
                {
                    Path = row.As<string>("itemPath"),
                    IsFolder = row.As<bool>("isFolder"),
                });
            }

            return exclusions;
        }

        private static List<string> Split(string folders)
        {
            // A null column gives an empty list, and empty entries are dropped, so "C:\A||D:\B|"
            // gives ["C:\A", "D:\B"].
            return new List<string>((folders ?? string.Empty).Split(
                new[] { FoldersSeparator },
                StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
