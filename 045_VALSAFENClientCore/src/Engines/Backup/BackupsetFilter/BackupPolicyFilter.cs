/*
 * Builds an online backup filter from a backup policy loaded through a repository. Create turns
 * the policy into FilterSettings and an exclusion list of extension wildcards and folder masks,
 * then passes them to the private constructor, which also loads the custom folders. CanBackupFile
 * lets files inside a custom folder through with only the exclusion processor. Other files fall
 * back to the base checks unless the policy is limited to custom folders.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public class BackupPolicyFilter : OnlineBackupFilter
    {
        private readonly IReadOnlyCollection<string> _customFolders;
        private readonly bool _customFoldersOnly;

        private BackupPolicyFilter(IFilterSettings settings, IBackupPolicyRepository repository, IEnumerable<string> exclusions = null)
            : base(settings, exclusions)
        {
            Guard.AgainstNull(repository, "repository");

            // Each custom folder gets exactly one trailing separator, so "C:\Data" and "C:\Data\"
            // both become "C:\Data\" and the prefix test in CanBackupFile does not match a sibling
            // such as "C:\Database".
            this._customFolders = repository.GetCustomFolders().Select(item =>
            {
                return item.Path().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }).ToArray();

            var policyInfo = repository.Policy;
            var bpwf = policyInfo.BackupPolicyWindowsFolders();
            // True only when custom folders exist, the Windows folder choice is None or Custom,
            // and no included extensions are set; then files outside custom folders are always
            // refused.
            this._customFoldersOnly = this._customFolders.Any()
                && (bpwf == BackupPolicyWindowsFolders.None || bpwf == BackupPolicyWindowsFolders.Custom)
                && !policyInfo.IncludedFileExtensions.AnySafe();
        }

        public static IBackupsetFilter Create(IBackupPolicyRepository repository)
        {
            Guard.AgainstNull(repository, "repository");

            var policyInfo = repository.Policy;

            var settings = new FilterSettings();

            var backupPolicyWindowsFolders = policyInfo.BackupPolicyWindowsFolders();
            // Include all files if all local drives are selected. Exclude according to the list of exclusions.
            if (backupPolicyWindowsFolders.HasFlag(BackupPolicyWindowsFolders.AllFixedDrives))
            {
                settings.IncludeFilterEnabled = false;
            }
            //if no folders, only included extension filters applied
            else if (policyInfo.IncludedFileExtensions.AnySafe())
            {
                settings.IncludeFilterEnabled = true;
                settings.IncludeFilesFilter = string.Join(";",
                    policyInfo.IncludedFileExtensions.Select(item => ToFileExtensionWildcardExpression(item.Extension)).Distinct().ToArray());
            }
            else if (!policyInfo.IncludedCustomFolders.AnySafe())
                throw new EmptyBackupSetException("Included extensions not set for the Backup Policy");

            if (policyInfo.ExcludedFilesLargeThanMb.HasValue)
            {
                settings.ExcludeFilesLargerThanMbEnabled = true;
                settings.ExcludeFilesLargerThanMb = policyInfo.ExcludedFilesLargeThanMb.Value;
            }

            var exlusions = new List<string>();

            if (policyInfo.ExcludedFileExtensions.AnySafe())
            {
                exlusions.AddRange(policyInfo.ExcludedFileExtensions.Select(ToFileExtensionWildcardExpression).Distinct());
            }

            if (policyInfo.ExcludedFoldersMasks.AnySafe())
            {
                exlusions.AddRange(policyInfo.ExcludedFoldersMasks.Select(NormalizeFolderMask).Distinct());
            }

            return new BackupPolicyFilter(settings, repository, exlusions);

            // Wildcard masks are kept as given; plain folder paths lose trailing separators to
            // match the form used for the other excluded paths.
            string NormalizeFolderMask(string folderMask)
            {
                if (string.IsNullOrEmpty(folderMask) || folderMask.Contains('*') || folderMask.Contains('?'))
                    return folderMask;

                return folderMask.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        public override bool CanBackupFile(string path)
        {
            // if there are custom folders, files can only exists inside them
            if (!this._customFolders.Any(customFolder => path.IndexOf(customFolder, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return !this._customFoldersOnly && base.CanBackupFile(path);
            }

            // Files under a custom folder skip the base include filters and the system-file
            // regexes; only the exclusion processor applies. Size and age limits in CanBackupUnit
            // still apply afterwards.
            return this.ExcludeFilter.Filter(path);
        }

        internal static string ToFileExtensionWildcardExpression(string extension)
        {
            // Accepts any extension form: "TXT", ".txt" and "*.Txt" all become "*.txt".
            return "*." + extension.ToLower().TrimStart('*', '.');
        }
    }
}
