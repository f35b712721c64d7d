using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Alphaleonis.Win32.Filesystem;
using System.Linq;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
    /// <summary>
    /// Detects MidaBex temporary files by name, or by living in a folder that holds .spi or
    /// .spf files.
    /// </summary>
    public class MidaBexFileFilter
    {
        /// <summary>
        /// Matches e.g. ".spf_{0123abcd-0123-4567-89ab-0123456789ab}.tmp"; hyphens in the GUID are
        /// optional and the match may sit anywhere in the name.
        /// </summary>
        public const string MidaBexTempFilePattern = @"\.sp[fi]_\{[A-Fa-f0-9]{8}([-]?[A-Fa-f0-9]{4}){3}[-]?[A-Fa-f0-9]{12}\}\.tmp";

        private static readonly ILog _log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Caches folders already found to contain MidaBex files, so later files there skip
        /// directory enumeration; it is never cleared and is not thread-safe.
        /// </summary>
        private readonly HashSet<string> _midaBexDirs = new HashSet<string>();

        private readonly Regex _shadowProtextTmpFileFilter = new Regex(MidaBexTempFilePattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public bool IsMidaBexTemp(DataUnit fileUnit)
        {
            if (fileUnit.IsContainer)
            {
                _log.Error("Midabex temp file filter cannot be applied to directory.");
                return false;
            }

            var directory = Path.GetDirectoryName(fileUnit.Name);
            var name = Path.GetFileName(fileUnit.Name);

            // Once a folder is cached, every file in it counts as temporary, whatever its name.
            if (_midaBexDirs.Contains(directory))
            {
                return true;
            }

            if (_shadowProtextTmpFileFilter.IsMatch(name))
            {
                return true;
            }

            if (ContainsMidaBexFiles(directory))
            {
                _midaBexDirs.Add(directory);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the top level is searched, so subfolders must be checked separately.
        /// </summary>
        private bool ContainsMidaBexFiles(string directory)
        {
            if (Directory.EnumerateFiles(directory, "*.spi", System.IO.SearchOption.TopDirectoryOnly).Any())
            {
                return true;
            }

            if (Directory.EnumerateFiles(directory, "*.spf", System.IO.SearchOption.TopDirectoryOnly).Any())
            {
                return true;
            }

            return false;
        }

    }
}
