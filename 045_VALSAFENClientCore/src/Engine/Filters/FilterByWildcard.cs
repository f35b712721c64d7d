/*
 * Matches FileEntry paths against '*' and '?' patterns and supplies fixed pattern sets for
 * Unix-style and Windows-style paths. FilterByWildcard keeps a list of WildcardMatcher objects and
 * passes an entry when any of them matches the entry's full Path. Each Wildcards factory fills a
 * fresh FilterByWildcard. The Windows set also adds paths read at runtime: the application base
 * directory, the system folder and the Program Files folders. When IgnoreCase is set,
 * WildcardMatcher upper-cases both pattern and value with the invariant culture, then walks both
 * strings with a single backtrack point at the last star.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALSAFEN.Client.Core.Engine.Filters
{
    public class FilterByWildcard : Filter
    {
        /// <summary>
        /// Matchers are kept in insertion order, and duplicate patterns are kept too. With an empty
        /// list, SatisfiedWith returns false for every entry.
        /// </summary>
        private readonly List<WildcardMatcher> wildcards = new List<WildcardMatcher>();

        public void AddWildcard(string pattern, bool ignoreCase = false)
        {
            // Both null and empty patterns are rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(pattern))
            {
                throw new ArgumentNullException("pattern");
            }

            // The object initializer sets IgnoreCase after the constructor has set Pattern. Each
            // setter recomputes the prepared pattern, so the matcher holds the upper-cased form
            // when ignoreCase is true.
            this.wildcards.Add(new WildcardMatcher(pattern) { IgnoreCase = ignoreCase });
        }

        public int RemoveWildcard(string pattern)
        {
            // Compares the raw Pattern with ordinal string equality, whatever IgnoreCase is.
            // Removes every matcher with that pattern and returns how many were removed, or 0 when
            // none match.
            return this.wildcards.RemoveAll(w => w.Pattern == pattern);
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            // Stops at the first matching pattern. The full Path is matched, so a pattern without
            // a leading star must match from the first character.
            return this.wildcards.Any(matcher => matcher.IsMatch(entry.Path));
        }
    }

    public static class Wildcards
    {
        public static Filter MacSystemFiles()
        {
            var macExcludeWildcards = new FilterByWildcard();
            macExcludeWildcards.AddWildcard("/dev/*");
            macExcludeWildcards.AddWildcard("*.Trash*");
            macExcludeWildcards.AddWildcard("/.vol/*");
            macExcludeWildcards.AddWildcard("/mach.sym");
            macExcludeWildcards.AddWildcard("/mach_kernel");
            macExcludeWildcards.AddWildcard("*.hotfiles.btree*");
            macExcludeWildcards.AddWildcard("*/Trash/*");
            macExcludeWildcards.AddWildcard("*/Network Trash Folder/*");
            macExcludeWildcards.AddWildcard("*/VM Storage");
            macExcludeWildcards.AddWildcard("*.fseventsd*");
            macExcludeWildcards.AddWildcard("*/Library/Caches/*");
            macExcludeWildcards.AddWildcard("*.Spotlight-*/*");
            macExcludeWildcards.AddWildcard("/Network/*");
            macExcludeWildcards.AddWildcard("/tmp/*");
            macExcludeWildcards.AddWildcard("/cores/*");
            macExcludeWildcards.AddWildcard("/afs/*");
            macExcludeWildcards.AddWildcard("/automount/*");
            macExcludeWildcards.AddWildcard("/private/Network/*");
            macExcludeWildcards.AddWildcard("/private/tmp/*");
            macExcludeWildcards.AddWildcard("/private/var/tmp/*");
            macExcludeWildcards.AddWildcard("/private/var/folders/*");
            macExcludeWildcards.AddWildcard("/private/var/run/*");
            macExcludeWildcards.AddWildcard("/private/var/spool/postfix/*");
            macExcludeWildcards.AddWildcard("/private/var/vm/*");
            macExcludeWildcards.AddWildcard("/Previous Systems*");
            macExcludeWildcards.AddWildcard("*/lost+found/*");
            macExcludeWildcards.AddWildcard("*/Microsoft User Data/Entourage Temp/*");
            macExcludeWildcards.AddWildcard("*/iP* Software Updates/*");
            macExcludeWildcards.AddWildcard("*/Library/Application Support/SyncServices/*");
            macExcludeWildcards.AddWildcard("*/Library/Logs/*");
            macExcludeWildcards.AddWildcard("*/Library/Mail/Envelope Index");
            macExcludeWildcards.AddWildcard("*/Library/Mail/AvailableFeeds/*");
            macExcludeWildcards.AddWildcard("*/Library/Mirrors/*");
            macExcludeWildcards.AddWildcard("*/Library/PubSub/Database/*");
            macExcludeWildcards.AddWildcard("*/Library/PubSub/Downloads/*");
            macExcludeWildcards.AddWildcard("*/Library/PubSub/Feeds/*");
            macExcludeWildcards.AddWildcard("*/Library/Safari/Icons.db");
            macExcludeWildcards.AddWildcard("*/Library/Safari/WebpageIcons.db");
            macExcludeWildcards.AddWildcard("*/Library/Safari/HistoryIndex.sk");
            macExcludeWildcards.AddWildcard("*/Library/Calendars/Calendar Cache");
            macExcludeWildcards.AddWildcard("*/iTunes/Album Artwork/Cache/*");
            macExcludeWildcards.AddWildcard("*/iPhoto Library/iPod Photo Cache*");
            macExcludeWildcards.AddWildcard("*/backups.backupdb/*", true);
            macExcludeWildcards.AddWildcard("/Desktop DB");
            macExcludeWildcards.AddWildcard("/Desktop DF");
            macExcludeWildcards.AddWildcard("/Network/Servers*");
            macExcludeWildcards.AddWildcard("/Users/Shared/SC Info*");
            macExcludeWildcards.AddWildcard("/net/*");
            macExcludeWildcards.AddWildcard("/private/var/automount/*");
            macExcludeWildcards.AddWildcard("/private/var/db/dhcpclient/*");
            macExcludeWildcards.AddWildcard("/private/var/db/fseventsd/*");
            macExcludeWildcards.AddWildcard("/System/Library/Extensions/Caches/*");
            macExcludeWildcards.AddWildcard("*Mobile*Backups/*");
            macExcludeWildcards.AddWildcard("*/Library/Saved Application State/*");
            macExcludeWildcards.AddWildcard("*/Library/Mail/*/Info.plist");
            macExcludeWildcards.AddWildcard("*/Library/Calendars/*/Info.plist ");
            macExcludeWildcards.AddWildcard("*/Library/Cookies/Cookies.binarycookies");
            macExcludeWildcards.AddWildcard("*/Library/Cookies/com.apple.appstore.plist");
            macExcludeWildcards.AddWildcard("*/com.norvolor.*/*");
            macExcludeWildcards.AddWildcard("*/Online Backup Cache/*");
            macExcludeWildcards.AddWildcard("*.part");
            macExcludeWildcards.AddWildcard("*/Mozilla/Firefox/*cache*", true);
            macExcludeWildcards.AddWildcard("*/Google/Chrome/Safe Browsing*");
            macExcludeWildcards.AddWildcard("*/Google/Chrome/User Data/Default/Cookies*", true);
            macExcludeWildcards.AddWildcard("*/Application Support/Google/Chrome/Default/Cookies*");
            macExcludeWildcards.AddWildcard("*/Opera/*Cache*");
            macExcludeWildcards.AddWildcard("*/Opera/*/icons*");
            macExcludeWildcards.AddWildcard("*/permissions.sqllite*");
            macExcludeWildcards.AddWildcard("*/cookies.sqllite*");
            macExcludeWildcards.AddWildcard("*/iPhoto Library/iPod Photo Cache/*");
            macExcludeWildcards.AddWildcard("*/Music/Subscription/*");
            macExcludeWildcards.AddWildcard("*/Safari/Library/Caches/*", true);
            macExcludeWildcards.AddWildcard("/Users/*/Library/Containers/com.lastpass.LastPass/*");
            return macExcludeWildcards;
        }
        
        public static Filter MacSystemHiddenFiles()
        {
            var macHiddenExclude = new FilterByWildcard();

            // Matches any path containing '/.', that is, any path with a component whose name
            // starts with a dot, at any depth.
            macHiddenExclude.AddWildcard("*/.*");
            macHiddenExclude.AddWildcard("*.tmp", true);
            macHiddenExclude.AddWildcard("*/temp/*", true);
            macHiddenExclude.AddWildcard("*/tmp/*", true);
            macHiddenExclude.AddWildcard("/bin/*");
            macHiddenExclude.AddWildcard("/etc/*");
            macHiddenExclude.AddWildcard("/sbin/*");
            macHiddenExclude.AddWildcard("/usr/*");
            macHiddenExclude.AddWildcard("/sw/*");
            macHiddenExclude.AddWildcard("/System/*");
            macHiddenExclude.AddWildcard("/private/*");
            macHiddenExclude.AddWildcard("/Desktop DB");
            macHiddenExclude.AddWildcard("/Desktop DF");
            return macHiddenExclude;
        }

        /// <summary>
        /// Uses '\' separators. Patterns with no star or question mark, such as the runtime folder
        /// paths, match only that exact path and are case-sensitive.
        /// </summary>
        public static Filter WinExclude()
        {
            var winExcludeWildcards = new FilterByWildcard();

            // Trailing separators are trimmed so the pattern equals the folder path without a
            // final separator; for example, 'C:\App\' becomes 'C:\App'.
            string ourDir = TrimTrailingSeparator(AppDomain.CurrentDomain.BaseDirectory);
            if (!string.IsNullOrEmpty(ourDir))
            {
                winExcludeWildcards.AddWildcard(ourDir);
            }

            winExcludeWildcards.AddWildcard("*\\RECYCLE.BIN");
            winExcludeWildcards.AddWildcard("*\\RECYCLER");
            winExcludeWildcards.AddWildcard("*\\Thumbs.db");
            winExcludeWildcards.AddWildcard("*\\pagefile.sys");
            winExcludeWildcards.AddWildcard("*\\I386*");
            winExcludeWildcards.AddWildcard("*\\hiberfil.sys");
            winExcludeWildcards.AddWildcard(Environment.GetFolderPath(Environment.SpecialFolder.System));
            
            // When the two Program Files lookups return the same path, the same pattern is added
            // twice, which only repeats a match.
            foreach (var path in GetProgramFilesFolders())
            {
                winExcludeWildcards.AddWildcard(path);
            }

            // The leading '?' stands for any single drive letter, so this matches 'C:\PerfLogs' or
            // 'D:\PerfLogs' but nothing beneath them.
            winExcludeWildcards.AddWildcard("?:\\PerfLogs");
            winExcludeWildcards.AddWildcard("*\\*.part");
            winExcludeWildcards.AddWildcard("*\\UsrClass.dat.LOG", true);
            winExcludeWildcards.AddWildcard("*\\UsrClass.dat");
            winExcludeWildcards.AddWildcard("*\\Temporary Internet Files\\*");
            winExcludeWildcards.AddWildcard("*\\ntuser.*", true);
            winExcludeWildcards.AddWildcard("*\\Local Settings\\Temp*");
            winExcludeWildcards.AddWildcard("*\\AppData\\Local\\Temp*");
            winExcludeWildcards.AddWildcard("*\\AppData\\Temp*");
            winExcludeWildcards.AddWildcard("*\\Windows\\Temp*");
            winExcludeWildcards.AddWildcard("*\\Microsoft*\\Windows\\*.log", true);
            winExcludeWildcards.AddWildcard("*\\Microsoft*\\Windows\\*\\*.edb", true);
            winExcludeWildcards.AddWildcard("*\\Microsoft*\\Windows\\Cookies*");
            winExcludeWildcards.AddWildcard("*\\Microsoft*\\RecoveryStore*");
            winExcludeWildcards.AddWildcard("*\\Config.Msi*", true);
            winExcludeWildcards.AddWildcard("*\\.rbf", true);
            winExcludeWildcards.AddWildcard("*\\Windows\\Installer*");
            winExcludeWildcards.AddWildcard("*\\Application Data\\Application Data*");
            winExcludeWildcards.AddWildcard("*Data\\Online Backup and Recovery Manager\\*");
            winExcludeWildcards.AddWildcard("*Data\\VALSAFEN Online Backup\\*");
            winExcludeWildcards.AddWildcard("*\\Online Backup Cache\\*");
            winExcludeWildcards.AddWildcard("*\\Mozilla\\Firefox\\*cache*", true);
            winExcludeWildcards.AddWildcard("*\\Google\\Chrome\\Safe Browsing*", true);
            winExcludeWildcards.AddWildcard("*\\Google\\Chrome\\User Data\\Default\\Cookies-journal*", true);
            winExcludeWildcards.AddWildcard("*\\Google\\Chrome\\User Data\\Default\\Cookies*", true);
            winExcludeWildcards.AddWildcard("*\\Opera\\*Cache*");
            winExcludeWildcards.AddWildcard("\\*.crdownload");
            winExcludeWildcards.AddWildcard("\\*.part");
            
            return winExcludeWildcards;
        }
       
        /// <summary>
        /// Drive-root entries start with '?:\' so they match on any drive letter. Entries passed
        /// with true ignore case.
        /// </summary>
        public static Filter WinHiddenExclude()
        {
            var winHiddenExclude = new FilterByWildcard();

            winHiddenExclude.AddWildcard("?:\\$*");
            winHiddenExclude.AddWildcard("?:\\MSOCache");
            winHiddenExclude.AddWildcard("?:\\System Volume Information");
            winHiddenExclude.AddWildcard("?:\\Recovery");
            winHiddenExclude.AddWildcard("?:\\Config.Msi", true);
            winHiddenExclude.AddWildcard("?:\\ProgramData", true);
            winHiddenExclude.AddWildcard("*\\ntuser.*", true);
            winHiddenExclude.AddWildcard("*\\hyberfil.sys");
            winHiddenExclude.AddWildcard("*\\.*");
            winHiddenExclude.AddWildcard("~*");
            winHiddenExclude.AddWildcard("*\\temp", true);
            winHiddenExclude.AddWildcard("*\\tmp", true);
            winHiddenExclude.AddWildcard("*.tmp");
            winHiddenExclude.AddWildcard("*.temp");
            winHiddenExclude.AddWildcard("*\\Thumbs.db");
            winHiddenExclude.AddWildcard("*\\desktop.ini");
            winHiddenExclude.AddWildcard("*\\Local Settings\\History");
            winHiddenExclude.AddWildcard("*\\NetHood");
            winHiddenExclude.AddWildcard("*\\PrintHood");
            winHiddenExclude.AddWildcard("*\\Cookies");
            winHiddenExclude.AddWildcard("*\\Recent");
            winHiddenExclude.AddWildcard("*\\SendTo");
            winHiddenExclude.AddWildcard("*\\LocalService");
            winHiddenExclude.AddWildcard("*\\NetworkService");
            winHiddenExclude.AddWildcard("*\\Start Menu");
            winHiddenExclude.AddWildcard("?:\\WINDOWS", true);
            winHiddenExclude.AddWildcard("?:\\autoexec.bat", true);

            return winHiddenExclude;
        }

        private static IEnumerable<string> GetProgramFilesFolders()
        {
            // Each collected path is trimmed of trailing separators, and an empty result from
            // either lookup is skipped.
            var folders = new List<string>();

            try
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                if (!string.IsNullOrEmpty(folder))
                {
                    folders.Add(TrimTrailingSeparator(folder));
                }

                folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                if (!string.IsNullOrEmpty(folder))
                {
                    folders.Add(TrimTrailingSeparator(folder));
                }
            }
            catch (Exception e)
            {
                // Any exception from the folder lookups is written to the console, and the folders
                // gathered so far are still returned, possibly none.
                Console.WriteLine(e);
            }

            return folders;
        }

        private static string TrimTrailingSeparator(string path)
        {
            if (path != null && path != string.Empty)
            {
	            // TrimEnd removes every trailing separator, not just one, so a path made only of
	            // separators becomes empty.
	            return path.TrimEnd(Path.DirectorySeparatorChar);
            }
			
			return path;
        }
    }

	/// <summary>
	/// Holds one pattern in two forms. The raw Pattern is used by RemoveWildcard, and patternMatch
	/// is the form IsMatch compares against, upper-cased when IgnoreCase is set.
	/// </summary>
	public class WildcardMatcher
	{

		private string pattern;

		private bool ignoreCase;

	    /// <summary>
	    /// The empty default pattern matches only an empty value.
	    /// </summary>
	    public WildcardMatcher() : this(string.Empty) { }

		private string patternMatch = string.Empty;

		public WildcardMatcher(string pattern)
		{
			this.Pattern = pattern;
		}	   

		public string Pattern
		{
			get { return this.pattern; }
			set
			{
				this.pattern = value;
				// Each setter rebuilds patternMatch, so Pattern and IgnoreCase may be set in
				// either order.
				SetPattern();
			}
		}

		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			set
			{ 
				this.ignoreCase = value;
				SetPattern();
			}
		}



		private void SetPattern()
		{
			// A null pattern is treated as empty, so it matches only an empty value.
			if (this.pattern == null)
			{
				this.patternMatch = string.Empty;
			}
			else
			{
				this.patternMatch = this.ignoreCase ? this.pattern.ToUpperInvariant() : this.pattern;
			}
		}

		/// <summary>
		/// A null value never matches. An empty value matches only an empty pattern or one of
		/// stars only.
		/// </summary>
		public bool IsMatch(string value)
		{
			if (value == null)
				return false;

			// Upper-casing both sides with ToUpperInvariant gives a case-insensitive comparison
			// that does not depend on culture.
			if (IgnoreCase)
			{
				value = value.ToUpperInvariant();
			}

			// stringRestart and patternRestart record where to resume after a mismatch: the value
			// position the last star began consuming from, and the pattern position just after
			// that star run. anyFound tells whether such a point exists.
			int stringPointer = 0, patternPointer = 0;
			int stringRestart = 0, patternRestart = 0;
			bool anyFound = false;

			while (stringPointer < value.Length)
			{
				// Past the end of the pattern, '\0' is used as the current character, so the
				// default branch sees a mismatch and either falls back to the last star or fails.
				char current = patternPointer < this.patternMatch.Length ? this.patternMatch[patternPointer] : '\0';
				switch (current)
				{
					// '?' consumes exactly one value character of any kind.
					case '?':
						break;
					case '*':
						// A star first matches zero characters. The restart point is set to the
						// current value position and the pattern moves past the whole star run, so
						// '**' behaves like '*'.
						anyFound = true;
						stringRestart = stringPointer;
						patternRestart = patternPointer;
						do
						{
							patternRestart++;
						} while (patternRestart < this.patternMatch.Length && this.patternMatch[patternRestart] == '*');
						// A star run at the end of the pattern matches whatever is left of the
						// value, so the match succeeds at once.
						if (patternRestart >= this.patternMatch.Length)
						{
							return true;
						}

						patternPointer = patternRestart;
						// continue skips the increments below, so the value position stays where
						// it is.
						continue;
					default:
						if (value[stringPointer] != current)
						{
							// Before any star has been seen, a mismatch is final.
							if (!anyFound)
							{
								return false;
							}

							// Lets the last star absorb one more value character and retries the
							// pattern after it. For example, '*.part' against 'a.part' first fails
							// on 'a' versus '.', then resumes at value index 1, where '.part'
							// matches and the pattern is used up when the value ends.
							stringRestart++;
							stringPointer = stringRestart;
							patternPointer = patternRestart;
							continue;
						}

						break;
				}

				// Reached after a '?' or a matching literal, so both positions advance by one.
				stringPointer++;
				patternPointer++;
			}

			// Once the value is consumed, remaining stars may match nothing, so "abc*" and "abc**"
			// match "abc".
			while (patternPointer < this.patternMatch.Length && this.patternMatch[patternPointer] == '*')
			{
				patternPointer++;
			}

			// Succeeds only when the whole pattern has been used: pattern 'abcd' against value
			// 'abc' leaves 'd' unmatched and fails.
			return patternPointer >= this.patternMatch.Length;
		}
	}
}
