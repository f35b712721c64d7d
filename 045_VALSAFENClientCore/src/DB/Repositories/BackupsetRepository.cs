/*
 * Reads and writes a user's backup selection rows in the config database's backupset table, where
 * each row holds a path, a size, an exclusion flag and a BackupOption bit set. Most reads go
 * through the private Rows helper, which builds a parameterized query that keeps rows carrying
 * every bit of a requested option and can drop rows carrying every bit of an excepted option.
 * LoadUnits turns rows into a Fileset, narrows it for live protection, then maps the Fileset's
 * inclusions back to file or folder units using the options read from the rows. Writes cover a
 * bulk insert inside one transaction, deletion by option, and path renames.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.SharedEverywhere;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class BackupsetRepository : IBackupsetRepository
    {
        private readonly IDatabase _db = DB.Config();

        /// <summary>
        ///     Check to see if the specified user has any backup items in the backupset table.
        /// </summary>
        public bool HasBackupset(string username, BackupOption option)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));
            // With an option given, the filter matches only rows holding all of its bits, so an
            // option made of two flags needs both; None counts every row of the user.
            if (option != BackupOption.None)
                return _db.ExecuteScalar<long>(
                           "SELECT COUNT(*) FROM backupset WHERE username = ? AND (backupOptions & ?) = ?",
                           username, option, option
                       ) > 0;

            return _db.ExecuteScalar<long>(
                       "SELECT COUNT(*) FROM backupset WHERE username = ?",
                       username
                   ) > 0;
        }

        /// <summary>
        ///     Load the backup set from the backupset table.
        /// </summary>
        public Engines.Backup.FileSet.Fileset LoadFileset(string userName, BackupOption backupOption)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            var items = new List<BackupsetRepositoryItem>();
            foreach (var row in Rows(userName, backupOption))
            {
                var entryPath = row.As<string>("entryPath");
                var backupOptions = row.As<BackupOption>("backupOptions");
                var isExcluded = row.As<bool>("isExcluded");
                // Size is always 0 here because the entrySize column is not read.
                items.Add(new BackupsetRepositoryItem(entryPath, backupOptions, 0, isExcluded));
            }

            return new Engines.Backup.FileSet.Fileset(items);
        }

        /// <summary>
        ///     Load back up items from the database according to the specific profile
        /// </summary>
        public IReadOnlyCollection<DataUnit> LoadUnits(string username, BackupOption backupOption)
        {
            return LoadUnits(username, backupOption, out _);
        }

        /// <summary>
        ///     Load back up items from the database according to the specific profile
        /// </summary>
        public IReadOnlyCollection<DataUnit> LoadUnits(string userName, BackupOption backupOption,
            out Engines.Backup.FileSet.Fileset fileset)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));

            // Keys compare case-insensitively and only the first row seen for a trimmed path is
            // stored, so a later row differing only in case or a trailing separator keeps the
            // first row's options.
            var storedBackupOptions = new Dictionary<string, BackupOption>(StringComparer.OrdinalIgnoreCase);
            var filteredBackupItems = new List<BackupsetRepositoryItem>();
            // A live-protect request loads the rows carrying IsOnlineBackup and narrows them
            // below, so a row flagged IsLiveProtect without IsOnlineBackup is never loaded.
            var backupOptionLoadFilter = backupOption == BackupOption.IsLiveProtect
                ? BackupOption.IsOnlineBackup
                : backupOption;

            foreach (var row in Rows(userName, backupOptionLoadFilter))
            {
                var entryPath = row.As<string>("entryPath");
                var backupOptions = row.As<BackupOption>("backupOptions");
                var isExcluded = row.As<bool>("isExcluded");
                // Stripping trailing separators makes the dictionary keys and the prefix test
                // below line up, e.g. a stored folder path ending in a separator becomes the same
                // path without it.
                entryPath = entryPath.TrimEnd(DataUnitPath.Separator);
                filteredBackupItems.Add(new BackupsetRepositoryItem(entryPath, backupOptions, 0, isExcluded));

                if (!storedBackupOptions.ContainsKey(entryPath))
                    storedBackupOptions.Add(entryPath, backupOptions);
            }

            // HasFlag with the combined value needs both IsFolder and IsLiveProtect set on the
            // row.
            if (backupOption == BackupOption.IsLiveProtect)
            {
                // select all folders with IsLiveProtect flag set
                var folders = filteredBackupItems
                              .Where(item => item.BackupOption.HasFlag(BackupOption.IsFolder |
                                                                       BackupOption.IsLiveProtect)).ToArray();

                // copy those folders to filtered
                var filtered = new List<BackupsetRepositoryItem>();
                filtered.AddRange(folders);

                // Keeps non-folder rows flagged IsLiveProtect plus any row lying strictly under a
                // selected folder. With folder C:\A selected, C:\A\b.txt and C:\A\Sub pass, while
                // C:\AB\x fails because the prefix includes the separator. Excluded rows pass this
                // test the same way as included ones.
                foreach (var item in filteredBackupItems)
                {
                    // copy all files flagged for live protection

                    // copy all child files that are part of a liveprotected folder

                    // copy all child folders that are part of a liveprotected folder
                    if ((item.BackupOption.HasFlag(BackupOption.IsLiveProtect) &&
                         !item.BackupOption.HasFlag(BackupOption.IsFolder)) ||
                        folders.Any(item1 =>
                            item.Path.Length > item1.Path.Length &&
                            item.Path.StartsWith(item1.Path + DataUnitPath.SeparatorChar)))
                        filtered.Add(item);
                }

                filteredBackupItems = filtered;
            }

            fileset = new Engines.Backup.FileSet.Fileset(filteredBackupItems);

            return ConvertToUnits(fileset, storedBackupOptions);
        }

        /// <summary>
        /// Walks the Fileset's inclusions and keeps only those matching a stored key; the
        /// dictionary holds every loaded row, not only the filtered ones. The IsFolder bit picks
        /// BackupsetFolder over BackupsetFile, and the unit carries the row's full option set.
        /// </summary>
        private static IReadOnlyCollection<DataUnit> ConvertToUnits(
            Engines.Backup.FileSet.Fileset fileset,
            IReadOnlyDictionary<string, BackupOption> options)
        {
            var result = new List<DataUnit>();
            foreach (var item in fileset.GetInclusions())
            {
                if (!options.TryGetValue(item, out var option)) continue;
                DataUnit dataUnit;
                if (option.HasFlag(BackupOption.IsFolder))
                    dataUnit = new Engines.Backup.BackupsetFolder(item) { BackupOption = option };
                else
                    dataUnit = new Engines.Backup.BackupsetFile(item) { BackupOption = option };

                result.Add(dataUnit);
            }

            return result;
        }


        /// <summary>
        ///     Delete a given backup profile from the repository.
        /// </summary>
        public void Delete(string userName, BackupOption backupOption)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            // None removes every row of the user, whatever its options.
            if (backupOption == BackupOption.None)
            {
                _db.ExecuteNonQuery(
                    "DELETE FROM backupset WHERE username = ?",
                    userName);
            }
            else
            {
                // Unlike the reads, this condition is true when the row shares any bit with the
                // option, so an option of two flags deletes rows holding either one.
                _db.ExecuteNonQuery(
                    "DELETE FROM backupset WHERE username = ? AND backupOptions & ?",
                    userName, backupOption);
            }
        }

        /// <summary>
        ///     Insert collection of back setup items to the backupset table.
        /// </summary>
        public void Insert(string userName, IReadOnlyCollection<BackupsetRepositoryItem> items)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            Guard.AgainstNull(items, nameof(items));
            // An empty collection returns before any connection is opened.
            if (!items.Any()) return;

            // One connection and one prepared command serve every row; Commit runs only after all
            // rows are written, so a failure partway leaves the batch uncommitted.
            using (var connection = _db.NewConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "INSERT INTO backupset (username, entryPath, entrySize, backupOptions, isExcluded) VALUES (?, ?, ?, ?, ?)";
                connection.Open();
                command.Prepare();

                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var item in items)
                        _db.ExecuteNonQuery(
                            command,
                            userName, item.Path, item.Size, item.BackupOption, item.IsExcluded);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        ///     Get List of paths based on userName, backupOption, and except backupOptions
        /// </summary>
        public IReadOnlyCollection<string> GetPaths(string userName, BackupOption backupOption,
            BackupOption exceptBackupOption = BackupOption.None)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));

            // Leaving exceptBackupOption at None applies no exclusion, matching the single-option
            // Rows call.
            return Rows(userName, backupOption, exceptBackupOption)
                   .Select(r => r["entryPath"].ToString()).ToArray();
        }

        /// <summary>
        ///     Get List of excluded paths based on userName and backupOption
        /// </summary>
        public IReadOnlyCollection<string> GetExcludedPaths(string userName, BackupOption backupOption)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            // The isExcluded test runs in memory after all rows matching the option are loaded.
            return Rows(userName, backupOption)
                   .Where(r => r.As<bool>("isExcluded"))
                   .Select(r => r["entryPath"].ToString())
                   .ToArray();
        }

        /// <summary>
        ///    Total BackupSet Size
        /// </summary>
        public long BackupsetSize(string username, BackupOption backupOption = BackupOption.None)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));
            // Same all-bits match as HasBackupset; None sums every row of the user.
            if (backupOption != BackupOption.None)
                return _db.ExecuteScalar<long>(
                           "SELECT SUM(entrySize) FROM backupset WHERE username = ? AND (backupOptions & ?) = ?",
                           username, backupOption, backupOption
                       );

            return _db.ExecuteScalar<long>(
                       "SELECT SUM(entrySize) FROM backupset WHERE username = ?",
                       username
                   );
        }

        /// <summary>
        ///     Get total size of the user's backup items that do not carry the given option
        /// </summary>
        public long BackupsetSizeExcept(string username, BackupOption exceptOption)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));

            // Keeps rows missing at least one bit of exceptOption, e.g. passing IsLiveProtect sums
            // every entry not flagged for live protection.
            return _db.ExecuteScalar<long>(
                "SELECT SUM(entrySize) FROM backupset WHERE username = ? AND NOT ((backupOptions & ?) = ?)",
                username, exceptOption, exceptOption
            );
        }

        /// <summary>
        ///     Update the entryPath of backup item in the Backupset table.
        /// </summary>
        public void Update(string oldFullPath, string fullPath)
        {
            Guard.AgainstNullOrEmpty(oldFullPath, nameof(oldFullPath));
            Guard.AgainstNullOrEmpty(fullPath, nameof(fullPath));

            // No username condition applies, so rows of every user with exactly the old path are
            // renamed; entries beneath a renamed folder keep their old prefix.
            _db.ExecuteNonQuery(
                "UPDATE backupset SET entryPath = ? WHERE entryPath = ?",
                fullPath, oldFullPath
            );
        }

        /// <summary>
        /// Shared row source for the loaders; each extra condition appends its placeholders and
        /// values in the same order, so the option pair always precedes the except pair.
        /// </summary>
        private IReadOnlyCollection<DatabaseRow> Rows(string username, BackupOption option,
            BackupOption exceptBackupOption = BackupOption.None)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));

            var query = "SELECT * FROM backupset WHERE username = ?";
            var param = new List<object> { username };

            if (option != BackupOption.None)
            {
                query += " AND (backupOptions & ?) = ?";
                param.Add(option);
                param.Add(option);
            }

            if (exceptBackupOption != BackupOption.None)
            {
                query += " AND NOT (backupOptions & ?) = ?";
                param.Add(exceptBackupOption);
                param.Add(exceptBackupOption);
            }

            return _db.ExecuteQuery(query, param.ToArray());
        }
    }

    /// <summary>
    /// One backupset row as an immutable value, produced by the loaders and consumed by Insert.
    /// </summary>
    public struct BackupsetRepositoryItem
    {
        public BackupsetRepositoryItem(string path, BackupOption backupOption, long size, bool isExcluded)
        {
            Path = path;
            BackupOption = backupOption;
            Size = size;
            IsExcluded = isExcluded;
        }

        public string Path { get; }
        public BackupOption BackupOption { get; }
        public long Size { get; }
        public bool IsExcluded { get; }

        public override string ToString()
        {
            // Plus marks an included entry and minus an excluded one, giving output such as [ - ]
            // [IsFolder] [path] (size).
            var sign = IsExcluded ? "-" : "+";
            return $"[ {sign} ] [{BackupOption}] [{Path.EscapeCharsForFormatting()}] ({Size.ToSizeString()})";
        }

        /// <summary>
        /// True whenever the IsFolder bit is clear, including an option of None.
        /// </summary>
        public bool IsFile => !BackupOption.HasFlag(BackupOption.IsFolder);
    }
}
