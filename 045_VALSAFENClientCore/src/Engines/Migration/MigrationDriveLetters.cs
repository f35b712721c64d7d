using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Which share is this volume? The cached folders record a drive by its UNC share
    /// (\\host\share) and the recovery folders record it by its letter. Nothing on the
    /// volume names which share it is, so the two are set against each other: the
    /// folders recorded under a letter that is not on this machine are set against the
    /// ones every cached share holds, and a letter that names exactly one share between
    /// them is that share's.
    /// </summary>
    public sealed class MigrationDriveLetters : Logged
    {
        static readonly PathKeyNormalizer Normalizer = new PathKeyNormalizer(null);

        const char Separator = '\\';
        const char VolumeSeparator = ':';
        const string UncPrefix = "\\\\";

        const string RecoveryFoldersSql = @"
SELECT fld.folderPath AS folderPath
FROM Folders fld
WHERE fld.sysName = ?
  AND fld.folderPath LIKE '_:%'
  AND EXISTS (SELECT 1 FROM Files fls WHERE fls.folderId = fld.folderId)";

        const string CacheFoldersSql = "SELECT folderPath FROM ProtectedFolders";

        readonly IReadOnlyDictionary<string, string> _shares;
        MigrationDriveLetters(IReadOnlyDictionary<string, string> shares)
        {
            _shares = shares;
        }

        public IReadOnlyDictionary<string, string> Shares { get { return _shares; } }

        /// <summary>
        /// The drive letters of one system's recovery data, learned against the cache the
        /// backup engine holds of what the client last told it. <paramref name="protectDb"/>
        /// is null where the client has no such cache, and then nothing is learned.
        /// </summary>
        public static MigrationDriveLetters From(
            IDatabase recoveryDb,
            string systemName,
            IDatabase protectDb,
            Func<string, bool> isDriveHere = null)
        {
            Guard.AgainstNull(recoveryDb, "recoveryDb");
            Guard.AgainstNullOrEmpty(systemName, "systemName");

            // With no cache there is nothing to set the letters against, so every path is left as
            // it was given.
            if (protectDb == null) return None;

            MigrationDriveLetters learned;
            try
            {
                // The query is lazy; it only runs when Learn enumerates it, which is why it sits
                // inside the try.
                IEnumerable<string> folders = recoveryDb
                    .ExecuteReader(RecoveryFoldersSql, systemName)
                    .Select(row => row.As<string>("folderPath"));

                learned = Learn(
                    folders,
                    () => protectDb.ExecuteReader(CacheFoldersSql).Select(row => row.As<string>("folderPath")),
                    isDriveHere ?? new Func<string, bool>(IsDirectory));
            }
            catch (Exception ex)
            {
                // Any failure while learning leaves the recovery paths unresolved rather than
                // stopping the run.
                None.Log.Warn(
                    "The drive letters of the recovery data of [{0}] could not be learned from the backup cache, " +
                    "so they are left as they are: {1}", systemName, ex.Message);
                return None;
            }

            // Shares are logged in key order so the same learned map always reads the same in the
            // log, whatever order the dictionary holds them in.
            foreach (KeyValuePair<string, string> pair in learned.Shares.OrderBy(p => p.Key, PathKeyNormalizer.KeyComparer))
            {
                learned.Log.Info(
                    "The drive [{0}] of the recovery data of [{1}] is read as [{2}], the share the backup cache recorded its folders under",
                    pair.Key, systemName, pair.Value);
            }

            return learned;
        }

        public static MigrationDriveLetters Learn(
            IEnumerable<string> recoveryFolders,
            Func<IEnumerable<string>> cacheFolders,
            Func<string, bool> isDriveHere)
        {
            Guard.AgainstNull(recoveryFolders, "recoveryFolders");
            Guard.AgainstNull(cacheFolders, "cacheFolders");
            Guard.AgainstNull(isDriveHere, "isDriveHere");

            // Letters present on this machine are dropped here, so a share is never learned for a
            // drive that exists locally.
            var tailsByLetter = FoldersUnderMissingLetters(recoveryFolders, isDriveHere);
            // Nothing missing means nothing to learn, and the cache is not read at all.
            if (tailsByLetter.Count == 0) return None;

            var cacheByLastName = UncFoldersByLastName(cacheFolders());

            var shares = new Dictionary<string, string>(PathKeyNormalizer.KeyComparer);
            foreach (var letter in tailsByLetter)
            {
                string share = OnlyShareFor(letter.Value, cacheByLastName);
                // A letter with no single agreed share is left out, and Resolve then passes its
                // paths through unchanged.
                if (share != null) shares[letter.Key] = share;
            }

            return new MigrationDriveLetters(shares);
        }

        public string Resolve(string path)
        {
            string letter;
            string tail;
            // A path that is not a bare drive path, such as a UNC or relative one, comes back as
            // given.
            if (_shares.Count == 0 || !SplitLetter(path, out letter, out tail)) return path;

            string share;
            if (!_shares.TryGetValue(letter, out share)) return path;

            // A bare root maps to the share itself, so "E:\" becomes "\\host\share", not
            // "\\host\share\".
            return tail.Length == 0 ? share : share + Separator + tail;
        }

        static Dictionary<string, List<string>> FoldersUnderMissingLetters(
            IEnumerable<string> folders,
            Func<string, bool> isDriveHere)
        {
            var volumeFound = new Dictionary<string, bool>(PathKeyNormalizer.KeyComparer);
            var byLetter = new Dictionary<string, List<string>>(PathKeyNormalizer.KeyComparer);

            foreach (string folder in folders)
            {
                string letter;
                string tail;
                // A bare root carries no folder to match against the cache, so it is skipped; its
                // letter is still resolved if other folders settle it.
                if (!SplitLetter(Normalizer.Normalize(folder), out letter, out tail) || tail.Length == 0) continue;

                bool present;
                // Each letter's volume is probed once and the answer reused for every later folder
                // on it.
                if (!volumeFound.TryGetValue(letter, out present))
                {
                    // The probe gets the root with its separator, "E:\"; "E:" alone would name the
                    // current directory on that drive.
                    present = isDriveHere(letter + Separator);
                    volumeFound[letter] = present;
                }

                if (present) continue;

                List<string> tails;
                if (!byLetter.TryGetValue(letter, out tails))
                {
                    tails = new List<string>();
                    byLetter[letter] = tails;
                }

                tails.Add(tail);
            }

            return byLetter;
        }

        static Dictionary<string, List<string>> UncFoldersByLastName(IEnumerable<string> folders)
        {
            var byLastName = new Dictionary<string, List<string>>(PathKeyNormalizer.KeyComparer);

            foreach (string folder in folders)
            {
                string path = Normalizer.Normalize(folder);
                // Only UNC paths can name a share, so cached folders under local letters are
                // ignored.
                if (!path.StartsWith(UncPrefix, StringComparison.Ordinal)) continue;

                string lastName = path.Substring(path.LastIndexOf(Separator) + 1);

                List<string> paths;
                if (!byLastName.TryGetValue(lastName, out paths))
                {
                    paths = new List<string>();
                    byLastName[lastName] = paths;
                }

                paths.Add(path);
            }

            return byLastName;
        }

        // Every tail the cache knows narrows down the shares the letter can be; the last
        // part of a tail is only an index into the cache. Only a single share left over
        // is an answer.
        static string OnlyShareFor(IEnumerable<string> tails, Dictionary<string, List<string>> cacheByLastName)
        {
            HashSet<string> agreed = null;

            foreach (string tail in tails)
            {
                var shares = PrefixesFor(tail, cacheByLastName);
                // A tail the cache does not know says nothing, so it neither narrows the set nor
                // rules the letter out.
                if (shares.Count == 0) continue;

                if (agreed == null) agreed = shares;
                else agreed.IntersectWith(shares);
                // Two tails that agree on no share mean the letter cannot be placed, so the search
                // stops there.
                if (agreed.Count == 0) return null;
            }

            // Null where no tail matched at all, or where more than one share still fits every
            // tail.
            return agreed != null && agreed.Count == 1 ? agreed.Single() : null;
        }

        static HashSet<string> PrefixesFor(string tail, Dictionary<string, List<string>> cacheByLastName)
        {
            var prefixes = new HashSet<string>(PathKeyNormalizer.KeyComparer);

            // Cached paths are looked up by last name first so only those can be compared by full
            // suffix.
            string lastName = tail.Substring(tail.LastIndexOf(Separator) + 1);
            List<string> paths;
            if (!cacheByLastName.TryGetValue(lastName, out paths)) return prefixes;

            // The leading separator keeps "data\x" from matching a cached path ending "mydata\x".
            string suffix = Separator + tail;
            foreach (string path in paths)
            {
                // Ignoring case matches the key comparer and the case-insensitive file system.
                if (!path.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) continue;

                string prefix = path.Substring(0, path.Length - suffix.Length);
                if (IsAtLeastAShare(prefix)) prefixes.Add(prefix);
            }

            return prefixes;
        }

        // The cache records a backed-up folder's full path, not the share it belongs to,
        // so a prefix counts only where its root is a whole share, \\host\share.
        static bool IsAtLeastAShare(string path)
        {
            string root = FileSystemRoots.RootOf(path);
            // The root must hold a separator after the host, so "\\host" alone does not count as a
            // share.
            return root != null && root.StartsWith(UncPrefix, StringComparison.Ordinal)
                && root.IndexOf(Separator, UncPrefix.Length) > UncPrefix.Length;
        }

        // Only an absolute path names a volume with a letter, and a drive letter is a
        // single one at the start with a colon after it, not just a letter and a colon.
        static bool SplitLetter(string path, out string letter, out string tail)
        {
            letter = null;
            tail = null;

            if (string.IsNullOrEmpty(path) || path.Length < 2) return false;
            if (path[1] != VolumeSeparator || !char.IsLetter(path[0])) return false;
            // "E:folder" is relative to the drive's current directory, so it is not split.
            if (path.Length > 2 && path[2] != Separator) return false;

            // Upper-cased so "e:" and "E:" are one key; e.g. "e:\Data\" gives letter "E:" and tail
            // "Data".
            letter = path.Substring(0, 2).ToUpperInvariant();
            tail = path.Length > 3 ? path.Substring(3).TrimEnd(Separator) : string.Empty;
            return true;
        }

        // An error here is read as the volume not being there, since the consequence is
        // only that the recovery data are left as they were given rather than resolved.
        static bool IsDirectory(string root)
        {
            try { return Alphaleonis.Win32.Filesystem.Directory.Exists(root); }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Shared empty instance; Resolve returns every path unchanged through it.
        /// </summary>
        public static MigrationDriveLetters None { get; } = new MigrationDriveLetters(
            new Dictionary<string, string>(PathKeyNormalizer.KeyComparer));
    }
}
