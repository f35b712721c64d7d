using System.Diagnostics;

namespace VALSAFEN.SharedEverywhere.Filtering
{
    [DebuggerDisplay("{" + nameof(Pattern) + "}")]
    public class WildcardMatcher : IMatcher
    {
        #region Private Variables

        private string _pattern;

        #endregion

        #region Constructors

        public WildcardMatcher() : this(string.Empty) { }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WildcardMatcher" /> class.
        /// </summary>
        /// <param name="pattern">The pattern to match on.</param>
        public WildcardMatcher(string pattern)
        {
            Pattern = pattern;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     The pattern used to match to, this parameter also allows the usage of * and ? as wildcard stubs.
        /// </summary>
        public string Pattern
        {
            get { return _pattern; }
            // Stored lowercased so IsMatch can compare against a lowercased value; a null pattern
            // throws here.
            set { _pattern = value.ToLowerInvariant(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Indicates whether the value specified matches the pattern in the <see cref="WildcardMatcher.Pattern" /> property.
        /// </summary>
        /// <param name="value">The string to match to the pattern.</param>
        /// <returns>True if the string matches the given pattern, false if it does not.</returns>
        public bool IsMatch(string value)
        {
            // Backtracking match: sIx and pIx record where to resume after the last star. On a
            // mismatch, the star absorbs one more value character and matching retries.
            value = value.ToLowerInvariant();

            // Loop characters
            int sIx = 0, pIx = 0;
            bool starFound = false;
            while (true)
            {
                int mIx = sIx;
                int cIx = pIx;
                bool restart = false;

                while (mIx < value.Length)
                {
                    // Past the end of the pattern, '\0' is compared, so remaining value characters
                    // fail to match.
                    char pChar = cIx < Pattern.Length ? Pattern[cIx] : '\0';

                    if (pChar == '?')
                    {
                        // '?' matches a single character
                    }
                    else if (pChar == '*')
                    {
                        starFound = true;
                        sIx = mIx;
                        pIx = cIx;

                        // Skip consecutive stars.
                        do
                        {
                            pIx++;
                        }
                        while (pIx < Pattern.Length && Pattern[pIx] == '*');

                        // A trailing star matches whatever is left: "ab*" accepts "abxyz".
                        if (pIx >= Pattern.Length)
                        {
                            return true;
                        }

                        restart = true;
                        break;
                    }
                    else if (value[mIx] != pChar)
                    {
                        break;
                    }

                    mIx++;
                    cIx++;
                }

                if (restart)
                {
                    continue;
                }

                if (mIx >= value.Length)
                {
                    // Leftover stars may match an empty remainder: "ab*" and "ab**" match "ab". An
                    // empty value matches only "" or stars.
                    while (cIx < Pattern.Length && Pattern[cIx] == '*')
                    {
                        cIx++;
                    }

                    return cIx >= Pattern.Length;
                }

                // With no star there is nothing to backtrack to, so the first mismatch fails.
                if (starFound == false)
                {
                    return false;
                }

                // Example: "*.txt" matches "A.TXT" after the star absorbs "a"; "a?c" matches "abc"
                // but not "ac".
                sIx++;
            }
        }

        #endregion
    }
}
