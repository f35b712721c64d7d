/*
 * Holds the built-in, case-insensitive patterns that filters use to skip folders and files. Folder
 * patterns cover temp directories, the recycle bin, browser caches, System Volume Information and
 * any path segment made only of dots. The single file pattern matches .sys files directly in a
 * drive root. The lists are filled once in the static constructor and exposed only as read-only
 * wrappers.
 */
using System.Collections.Generic;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;
using Regex = System.Text.RegularExpressions.Regex;

namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
{
    public static class ExclusionRegexes
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
        /// <summary>
        /// Kept outside the folder list because filters add it only when the ExcludeDfsPrivate
        /// application setting is on.
        /// </summary>
        public static readonly Regex DfsrPrivateRegex = new Regex(@"^.+\\DfsrPrivate($|\\.*)", Options);

        private static readonly List<Regex> _foldersRegexes = new List<Regex>();
        private static readonly List<Regex> _filesRegexes = new List<Regex>();

        static ExclusionRegexes()
        {
            _foldersRegexes.Add(new Regex(@"^.+\\AppData\\Local\\Temp($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\\$RECYCLE\.BIN.*", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Temporary Internet Files($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Mozilla\\.+\\.*Cache.*($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Google\\Chrome\\.+\\.*Cache.*($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Opera\\.*Cache.*($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Opera\\.+\\icons($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\Windows\\Temp($|\\.*)", Options));
            _foldersRegexes.Add(new Regex(@"^.+\\System Volume Information($|\\.*)", Options));
            // These two match a trailing segment of dots, as in "C:\x\..", or such a segment in
            // the middle, as in "C:\x\..\y".
            _foldersRegexes.Add(new Regex(@"^.*\\\.{1,}$", Options));
            _foldersRegexes.Add(new Regex(@"^.*\\\.{1,}\\.*", Options));

            // Matches "C:\driver.sys" but not "C:\Windows\driver.sys", since no backslash may
            // follow the root.
            _filesRegexes.Add(new Regex(@"^[a-zA-Z]:\\[^\\\/:*?""<>|\r\n]+\.sys$", Options));
        }

        public static IReadOnlyCollection<Regex> FoldersRegexes
        {
            get { return _foldersRegexes.AsReadOnly(); }
        }

        public static IReadOnlyCollection<Regex> FilesRegexes
        {
            get { return _filesRegexes.AsReadOnly(); }
        }
    }
}
