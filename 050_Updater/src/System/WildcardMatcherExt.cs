/*
 * Tests a string against a wildcard pattern, building a new WildcardMatcher for each call.
 */
using VALSAFEN.SharedEverywhere.Filtering;

namespace System
{
    public static class WildCardMatcherExt
    {
        public static bool IsMatch(this string value, string wildCard)
        {
            return new WildcardMatcher(wildCard).IsMatch(value);
        }
    }
}
