/*
 * Decides whether files, folders and backup units go into an online backup, based on
 * IFilterSettings plus optional fileset exclusions. The constructor turns the settings into
 * optional age and size limits and three path processors: an include-or-exclude pair for file
 * names and folder paths, and an exclusion processor built from system temp and cache folders,
 * configured folders, exclusions, the .ost mask and configured masks. CanBackupUnit sends
 * containers to CanBackupFolder and files to CanBackupFile, then applies size and age limits. A
 * text description accumulates while the processors are built.
 */
using Alphaleonis.Win32.Filesystem;
using Microsoft.Win32;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
// ReSharper disable SuggestBaseTypeForParameter

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public class OnlineBackupFilter : IBackupsetFilter
    {
        private DateTime? _excludeOlderThan;
        private long? _excludeSmallerThanKb;
        private long? _excludeLargerThanMb;

        /// <summary>
        /// Exclusion processor shared with subclasses; BackupPolicyFilter uses it alone for files
        /// in its custom folders.
        /// </summary>
        protected IFilterPathsProcessor ExcludeFilter { get; }
        private readonly IFilterPathsProcessor _filesFilter;
        private readonly IFilterPathsProcessor _foldersFilter;
        private readonly List<Regex> _conditionalExclusionRegexps = new List<Regex>();
        private string _description = string.Empty;

        public OnlineBackupFilter(IFilterSettings settings,
                                  IEnumerable<string> exclusions = null)
        {
            Guard.AgainstNull(settings, "settings");
            if (settings == null)
                throw new ArgumentNullException("settings");

            if (settings.ExcludeFilesOlderThanDateTicksEnabled)
            {
                // The ticks become a DateTime directly, so the limit is an absolute point in time,
                // not a relative age.
                _excludeOlderThan = new DateTime(settings.ExcludeFilesOlderThanDateTicks);
            }

            if (settings.ExcludeFilesSmallerThanKbEnabled)
            {
                _excludeSmallerThanKb = settings.ExcludeFilesSmallerThanKb;
            }

            if (settings.ExcludeFilesLargerThanMbEnabled)
            {
                _excludeLargerThanMb = settings.ExcludeFilesLargerThanMb;
            }

            if (ApplicationSettings.ExcludeDfsPrivate)
            {
                _conditionalExclusionRegexps.Add(ExclusionRegexes.DfsrPrivateRegex);
            }

            // Include takes priority: if both flags are set, the exclude strings are ignored. With
            // neither set, both processors are Empty and pass everything.
            if (settings.IncludeFilterEnabled)
            {
                _filesFilter = GetPathProcessor(settings.IncludeFilesFilter, Resources.OnlineBackupFilter_OnlineBackupFilter_items_type_name_files, FilterMethods.Include);
                _foldersFilter = GetPathProcessor(settings.IncludeFoldersFilter, Resources.OnlineBackupFilter_OnlineBackupFilter_items_type_name_folders, FilterMethods.Include);
            }
            else if (settings.ExcludeFilterEnabled)
            {
                _filesFilter = GetPathProcessor(settings.ExcludeFilesFilter, Resources.OnlineBackupFilter_OnlineBackupFilter_items_type_name_files, FilterMethods.Exclude);
                _foldersFilter = GetPathProcessor(settings.ExcludeFoldersFilter, Resources.OnlineBackupFilter_OnlineBackupFilter_items_type_name_folders, FilterMethods.Exclude);
            }
            else
            {
                _filesFilter = FilterPathsProcessor.Empty;
                _foldersFilter = FilterPathsProcessor.Empty;
            }

            // Built last, so its .ost text follows the include or exclude text in _description.
            ExcludeFilter = GetExcludeFoldersPathProcessor(settings, exclusions);
        }

        private FilterPathsProcessor GetExcludeFoldersPathProcessor(IFilterSettings settings, IEnumerable<string> exclusions)
        {
            var googleChromeCache = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);

            var excludedPaths = new HashSet<string>();
            // Trailing separators are removed so each folder appears in one form, and the HashSet
            // drops duplicates such as a FolderTemp equal to the system temp path.
            excludedPaths.Add(googleChromeCache.TrimEnd(System.IO.Path.DirectorySeparatorChar));
            excludedPaths.Add(System.IO.Path.GetTempPath().TrimEnd(System.IO.Path.DirectorySeparatorChar));

            if (!String.IsNullOrEmpty(settings.FolderTemp))
                excludedPaths.Add(settings.FolderTemp.TrimEnd(System.IO.Path.DirectorySeparatorChar));

            if (!String.IsNullOrEmpty(settings.FolderCache))
                excludedPaths.Add(settings.FolderCache.TrimEnd(System.IO.Path.DirectorySeparatorChar));

            if (!String.IsNullOrEmpty(settings.FolderRecovery))
                excludedPaths.Add(settings.FolderRecovery.TrimEnd(System.IO.Path.DirectorySeparatorChar));

            //exclusions from Fileset
            if (exclusions != null)
                foreach (var exclusion in exclusions)
                    excludedPaths.Add(exclusion);

            if (!settings.BackupOstFiles)
            {
                excludedPaths.Add("*.ost");
                _description += String.Format(Resources.ImagestreamFilter_Description_All___log_files_will_be_skipped_, "*.ost");
            }

            // Configured masks may contain environment variables such as %USERPROFILE%, which are
            // expanded before adding; a null mask list adds nothing.
            var ms = Config.Instance.ExcludeMasks?.Select(Environment.ExpandEnvironmentVariables);
            if (ms != null)
            {
                foreach (var m in ms)
                {
                    excludedPaths.Add(m);
                }
            }

            return new FilterPathsProcessor(excludedPaths, FilterMethods.Exclude);
        }

        private IFilterPathsProcessor GetPathProcessor(string filterString, string itemsTypeName, FilterMethods filterMethod)
        {
            IFilterPathsProcessor result;

            var filters = new HashSet<string>();
            // A null filter string becomes empty and empty entries are dropped, so "*.doc;;*.xls;"
            // yields two filters.
            foreach (var item in (filterString.ToStringOrEmpty()).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                filters.Add(item.TrimEnd(Path.DirectorySeparatorChar));
            }

            _description += Resources.OnlineBackupFilter_OnlineBackupFilter_Will_incl_excl_by_wildcards_msg.F(
                filterMethod == FilterMethods.Include ? Resources.OnlineBackupFilter_OnlineBackupFilter_include_msg : Resources.OnlineBackupFilter_OnlineBackupFilter_exclude_msg, itemsTypeName, filterString)
                          + ".\r\n";

            if (filters.Any())
            {
                result = new FilterPathsProcessor(filters, filterMethod);
            }
            else
            {
                result = FilterPathsProcessor.Empty;
            }
            return result;
        }

        public virtual bool CanBackupFile(string path)
        {
            // Each check runs only if the previous one passed: exclusions and system-file regexes
            // see the full path, while the files filter sees only the file name.
            var result = !path.IsNullOrEmpty()
                   && ExcludeFilter.Filter(path)
                   && _filesFilter.Filter(Path.GetFileName(path))
                   && !ExclusionRegexes.FilesRegexes.Any(reg => reg.IsMatch(path));

            if (result)
                result = _foldersFilter.Filter(Path.GetDirectoryName(path));

            return result;
        }

        public bool CanBackupFolder(string path)
        {
            var result = !path.IsNullOrEmpty()
                   && ExcludeFilter.Filter(path)
                   && !ExclusionRegexes.FoldersRegexes.Any(reg => reg.IsMatch(path))
                   && !_conditionalExclusionRegexps.Any(reg => reg.IsMatch(path));

            // The folder filter judges folders only in exclude mode; in include mode no folder is
            // refused by it, and only the files inside are checked through CanBackupFile.
            if (result && _foldersFilter.FilterMethod == FilterMethods.Exclude)
                result = _foldersFilter.Filter(path);

            return result;
        }


        public bool CanBackupUnit(DataUnit file)
        {
            return CanBackupUnitInternal(file);
        }

        private bool CanBackupUnitInternal(DataUnit unit)
        {
            if (unit.IsContainer)
            {
                return CanBackupFolder(unit.Path());
            }

            if (!CanBackupFile(unit.Path())) return false;

            // Size limits are skipped when SizeIsUnknown, and both bounds are strict, so a unit
            // exactly at a limit passes.
            if (_excludeSmallerThanKb.HasValue && unit.Size < LongExtensions.KB(_excludeSmallerThanKb.Value) && !unit.SizeIsUnknown) return false;

            if (_excludeLargerThanMb.HasValue && unit.Size > LongExtensions.MB(_excludeLargerThanMb.Value) && !unit.SizeIsUnknown) return false;

            // A default ModificationTime counts as unknown, so such units are never dropped for
            // age.
            if (_excludeOlderThan.HasValue && (unit.ModificationTime < (DateTime)_excludeOlderThan &&
                                                unit.ModificationTime != default(DateTime)))
                return false;

            return true;
        }


        public string Description()
        {
            // Only text added while the processors were built; with no include or exclude filter
            // and .ost allowed it stays empty.
            return _description;
        }
    }
}
