/*
 * Decides whether one backup unit may be backed up, sending containers to the folder check and
 * other units to the file check on the path from ProtectPath. Files are refused for a .log
 * extension, for a .ost extension unless enabled, for a match in the shared file regexes, or for
 * being older than the day limit. Folders are refused for a match in the shared folder regexes or,
 * when the application setting enables it, the DfsrPrivate pattern.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using DateTime = System.DateTime;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public class AdvancedFolderBackupFilter : IBackupsetFilter
    {
        private readonly int? _daysOld;
        private readonly bool _backupOstFiles;
        private readonly List<System.Text.RegularExpressions.Regex> conditionalExclusionRegexps = new List<System.Text.RegularExpressions.Regex>();

        public AdvancedFolderBackupFilter(bool backupOstFiles = false)
        {
            this._backupOstFiles = backupOstFiles;

            if (Settings.ApplicationSettings.ExcludeDfsPrivate)
            {
                conditionalExclusionRegexps.Add(ExclusionRegexes.DfsrPrivateRegex);
            }
        }

        public AdvancedFolderBackupFilter(int? daysOld, bool backupOstFiles = false)
            : this(backupOstFiles)
        {
            this._daysOld = daysOld;
        }

        public string Description()
        {
            var filter = "*.log";

            if (!_backupOstFiles)
                filter += ", *.ost";

            return string.Format(Resources.ImagestreamFilter_Description_All___log_files_will_be_skipped_, filter);
        }

        private bool CanBackupFile(string path)
        {
            // An empty or null path passes rather than being rejected.
            if (string.IsNullOrEmpty(path))
                return true;

            if (path.EndsWith(".log", StringComparison.OrdinalIgnoreCase))
                return false;

            if (!_backupOstFiles && path.EndsWith(".ost", StringComparison.OrdinalIgnoreCase))
                return false;

            if (ExclusionRegexes.FilesRegexes.Any(reg => reg.IsMatch(path)))
                return false;

            // Without an age limit the file-system lookup below is skipped entirely.
            if (!_daysOld.HasValue)
                return true;

            var file = new FileInfo(path);
            // Compares calendar dates only: with _daysOld 7 and today the 10th, a file last
            // written on the 3rd passes (Compare returns 0) and one from the 2nd is refused
            // (Compare returns -1).
            return DateTime.Compare(file.LastWriteTime.Date, SystemClock.Now.Date.AddDays(-_daysOld.Value)) != -1;
        }

        public bool CanBackupUnit(DataUnit file)
        {
            if (file.IsContainer)
            {
                return CanBackupFolder(file.ProtectPath());
            }
            else
            {
                return CanBackupFile(file.ProtectPath());
            }
        }


        private bool CanBackupFolder(string path)
        {
            return !ExclusionRegexes.FoldersRegexes.Any(reg => reg.IsMatch(path))
                && !conditionalExclusionRegexps.Any(reg => reg.IsMatch(path));
        }
    }
}
