/*
 * Matches a string against a pattern in which '?' stands for any one character and '*' for any
 * run, including none. Case is ignored by lowering both sides with the invariant culture. IsMatch
 * walks both strings together; on a mismatch after a star, it retries with that star absorbing one
 * more value character.
 */
using System.Diagnostics;

namespace VALSAFEN.SharedEverywhere.Filtering
{
    [DebuggerDisplay("{Pattern}")]
    public class WildcardMatcher : IMatcher
    {
        private string _pattern;
        public WildcardMatcher() : this(string.Empty)
        {
        }

        public WildcardMatcher(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern
        {
            get => _pattern;
            set => _pattern = value.ToLowerInvariant();
        }

        public bool IsMatch(string value)
        {
            value = value.ToLowerInvariant();

            int valueIndex, patternIndex;
            int valueStartIndex = 0, patternStartIndex = 0;
            bool foundStar = false;
            while (true)
            {
                valueIndex = valueStartIndex;
                patternIndex = patternStartIndex;
                var restart = false;
                var mismatch = false;
                while (valueIndex < value.Length)
                {
                    // Past the pattern's end, the '\0' sentinel fails against ordinary characters,
                    // so leftover value needs a star to absorb it.
                    var patternCh = patternIndex < Pattern.Length ? Pattern[patternIndex] : '\0';
                    if (patternCh == '?')
                    {
                    }
                    else if (patternCh == '*')
                    {
                        foundStar = true;
                        // Saves a backtrack point: where the star starts in the value and where
                        // the pattern resumes after the stars. For pattern a*c on abc, b fails
                        // against c, then the retry from value index 2 matches.
                        valueStartIndex = valueIndex;
                        patternStartIndex = patternIndex;
                        do
                        {
                            patternStartIndex++;
                        } while (patternStartIndex < Pattern.Length ? Pattern[patternStartIndex] == '*' : false);
                        if (patternStartIndex == Pattern.Length)
                        {
                            return true;
                        }
                        restart = true;
                        break;
                    }
                    else
                    {
                        if (value[valueIndex] != patternCh)
                        {
                            mismatch = true;
                            break;
                        }
                    }

                    valueIndex++;
                    patternIndex++;
                }

                if (restart)
                {
                    continue;
                }

                if (!mismatch)
                {
                    while (patternIndex < Pattern.Length && Pattern[patternIndex] == '*')
                    {
                        patternIndex++;
                    }
                    // The value is used up, so only trailing stars may remain. An empty value
                    // therefore matches only a pattern made entirely of stars.
                    return patternIndex >= Pattern.Length;
                }

                // Only the latest star is retried. With no star, a mismatch is final.
                if (!foundStar)
                    return false;

                valueStartIndex++;
            }
        }
    }
}
