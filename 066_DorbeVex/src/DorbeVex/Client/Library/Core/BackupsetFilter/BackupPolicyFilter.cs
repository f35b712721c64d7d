/*
 * Turns a stored backup policy into a backup-set filter. Create reads the policy and fills
 * FilterSettings with the include extensions and the size limit. It also builds one mask list from
 * the excluded extensions and the excluded folder masks, then passes the settings, the repository
 * and the masks to the private constructor. The constructor collects the repository's custom
 * folders as separator-terminated prefixes and decides whether every file outside them is
 * rejected. CanBackupFile checks those prefixes first and otherwise falls back to the base filter.
 * FilterSettings is the settable IFilterSettings implementation that Create fills.
 */
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using Path = Alphaleonis.Win32.Filesystem.Path;

// ReSharper disable once CheckNamespace
namespace DorbeVex.Client.Library.Core.BackupsetFilter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VALSAFEN.Contracts.Pelnotia.Policy;
    using Exceptions;
    using JetBrains.Annotations;
    using Repositories;
    using VALSAFEN.Client.Core;

    public class BackupPolicyFilter : OnlineBackupFilter
    {
        private readonly IReadOnlyCollection<string> _excludedFullFolders;
        private readonly bool _excludeAllOtherFolders;

        [NotNull]
        public static IBackupsetFilter Create([NotNull] IBackupPolicyRepository repository)
        {
            Guard.AgainstNull(repository, nameof(repository));
            PolicyInfo policy = repository.Policy;

            var filterSettings = new FilterSettings();

            BackupPolicyWindowsFolders windowsFolders = policy.BackupPolicyWindowsFolders();

            // The all-fixed-drives flag wins and turns the include filter off even when extensions
            // are listed. Otherwise extensions turn it on. With neither extensions nor custom
            // folders there is nothing to back up, so Create throws.
            if (windowsFolders.HasFlag(BackupPolicyWindowsFolders.AllFixedDrives))
            {
                filterSettings.IncludeFilterEnabled = false;
            }
            else if (policy.IncludedFileExtensions.AnySafe())
            {
                filterSettings.IncludeFilterEnabled = true;
                // Distinct runs on the raw values before normalizing. For example, ".PDF", "txt",
                // ".PDF" gives "*.pdf;*.txt".
                filterSettings.IncludeFilesFilter = string.Join(";",
                    policy.IncludedFileExtensions.Select(e => e.Extension)
                        .Distinct()
                        .Select(NormalizeExtensionToMask)
                        .ToArray());
            }
            else if (!policy.IncludedCustomFolders.AnySafe())
            {
                throw new EmptyBackupSetException(
                    "Unable to determine what need to be backed up because backup policy does not contains included folders or included file extensions.");
            }

            if (policy.ExcludedFilesLargeThanMb.HasValue)
            {
                filterSettings.ExcludeFilesLargerThanMbEnabled = true;
                filterSettings.ExcludeFilesLargerThanMb = policy.ExcludedFilesLargeThanMb.Value;
            }

            // Excluded extension masks and folder masks share this one list, which goes to the
            // base constructor as excludedFolderMasks.
            var excludeFolderMasks = new List<string>();

            if (policy.ExcludedFileExtensions.AnySafe())
            {
                // Uses the same lowercase-and-strip rule as NormalizeExtensionToMask, so "*.TMP"
                // and ".tmp" both become "*.tmp".
                excludeFolderMasks.AddRange(policy.ExcludedFileExtensions
                    .Select(e => "*." + e.ToLower().TrimStart('*', '.')).Distinct());
            }

            if (policy.ExcludedFoldersMasks.AnySafe())
            {
                excludeFolderMasks.AddRange(policy.ExcludedFoldersMasks.Select(NormalizeFolderMask).Distinct());
            }

            return new BackupPolicyFilter(filterSettings, repository, excludeFolderMasks);

            // Masks with '*' or '?' stay as written. A plain path loses its trailing separators,
            // so "C:\Temp\" becomes "C:\Temp". Null or empty input comes back unchanged.
            string NormalizeFolderMask(string mask)
            {
                if (string.IsNullOrEmpty(mask))
                {
                    return mask;
                }

                if (mask.Contains('*') || mask.Contains('?'))
                {
                    return mask;
                }

                return mask.TrimEnd(Path.DirectorySeparatorChar) ?? string.Empty;
            }
        }

        /// <summary>
        /// Lowercases the value and strips leading '*' and '.' characters before prefixing "*.".
        /// For example, "*.DOCX" becomes "*.docx" and "TXT" becomes "*.txt".
        /// </summary>
        internal static string NormalizeExtensionToMask(string e)
        {
            return "*." + e.ToLower().TrimStart('*', '.');
        }

        private BackupPolicyFilter(
            [NotNull] IFilterSettings filterSettings,
            [NotNull] IBackupPolicyRepository repository,
            IEnumerable<string> excludedFolderMasks = null
        ) : base(filterSettings, excludedFolderMasks)
        {
            Guard.AgainstNull(repository, nameof(repository));

            // Trimming and then appending exactly one separator makes "C:\Data" match
            // "C:\Data\a.txt" in the prefix test but not "C:\DataOld\a.txt".
            _excludedFullFolders = repository.GetCustomFolders().Select(x => x.Path().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).ToArray();

            BackupPolicyWindowsFolders windowsFolders = repository.Policy.BackupPolicyWindowsFolders();

            // This is true only when custom folders exist, the Windows folders value is exactly
            // None or Custom, and no include extensions are set. In that case only files under the
            // custom folders can pass.
            _excludeAllOtherFolders = _excludedFullFolders.Any() && (windowsFolders == BackupPolicyWindowsFolders.None ||
                                                                     windowsFolders == BackupPolicyWindowsFolders.Custom) && !repository.Policy.IncludedFileExtensions.AnySafe();
        }

        public override bool CanBackupFile(
            string path
        )
        {
            // This is a case-insensitive prefix match. Files under a custom folder bypass the base
            // include logic and face only ExcludeFilter.
            if (_excludedFullFolders.Any(fullPath => path.IndexOf(fullPath, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return ExcludeFilter.Filter(path);
            }

            // A file outside every custom folder is rejected when _excludeAllOtherFolders is set;
            // otherwise the base filter decides.
            return !_excludeAllOtherFolders && base.CanBackupFile(path);
        }
    }

    /// <summary>
    /// Create sets only the include filter and size-limit properties, so every other property keeps
    /// its default of false, 0 or null.
    /// </summary>
    public class FilterSettings : IFilterSettings
    {
        #region Properties
        public bool BackupOstFiles { get; set; }

        public bool ExcludeFilterEnabled { get; set; }

        public string ExcludeFilesFilter { get; set; }

        public string ExcludeFoldersFilter { get; set; }

        public bool ExcludeFilesOlderThanDateTicksEnabled { get; set; }

        public long ExcludeFilesOlderThanDateTicks { get; set; }

        public bool ExcludeFilesLargerThanMbEnabled { get; set; }

        public long ExcludeFilesLargerThanMb { get; set; }

        public bool ExcludeFilesSmallerThanKbEnabled { get; set; }
        public long ExcludeFilesSmallerThanKb { get; set; }

        public string FolderLocalBackup { get; set; }

        public string FolderRecovery { get; set; }

        public string FolderTemp { get; set; }

        public string FolderCache { get; set; }

        public bool IncludeFilterEnabled { get; set; }
        public string IncludeFilesFilter { get; set; }
        public string IncludeFoldersFilter { get; set; }
        #endregion
    }
}
