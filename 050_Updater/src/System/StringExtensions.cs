/*
 * Extension helpers for strings and a few other types. They cover null-tolerant checks,
 * case-insensitive comparison and search, clipped substrings, brace escaping for format strings,
 * numeric formatting in the current culture, and conversion to and from SecureString. The methods
 * share no state and can be called in any order. Only OrIfEmpty, IfNotNullOrEmpty and
 * EscapeCharsForFormatting reuse another member, the local IsNullOrEmpty.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>
        /// The characters of the string in reverse order.
        /// </summary>
        public static string Reverse(this string @this)
        {
            // A null input gives null instead of throwing.
            if (@this == null) return null;
            var chars = @this.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string OrIfEmpty(this string value, string defaultValue)
        {
            // Null and empty both fall back, so "".OrIfEmpty("x") and null.OrIfEmpty("x") both
            // give "x", while " ".OrIfEmpty("x") keeps the space.
            return !IsNullOrEmpty(value)
                ? value
                : defaultValue;
        }

        /// <summary>
        /// The value itself, or defaultValue when the value is null or empty.
        /// </summary>
        public static string IfNotNullOrEmpty(this string value, string defaultValue)
        {
            // Gives exactly the same result as OrIfEmpty.
            return OrIfEmpty(value, defaultValue);
        }

        /// <summary>
        /// A null source or a null search text yields false rather than an exception. The
        /// comparison argument allows case-insensitive search: "Update" with "DATE" and
        /// OrdinalIgnoreCase finds index 2, so it gives true.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            if (source == null)
            {
                return false;
            }
            if (toCheck == null)
            {
                return false;
            }
            return source.IndexOf(toCheck, comp) >= 0;
        }

        public static SecureString ToSecureString(this string source)
        {
            // Empty input is treated like null and returns null, not an empty SecureString.
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            SecureString secureString = new SecureString();
            foreach (char t in source)
            {
                secureString.AppendChar(t);
            }
            // MakeReadOnly comes after every character is appended; any later AppendChar on the
            // result throws InvalidOperationException.
            secureString.MakeReadOnly();

            return secureString;
        }

        public static string ToInsecureString(this SecureString input)
        {
            if (input == null)
            {
                return null;
            }

            // The BSTR is an unmanaged plain-text copy of the secret. The finally block frees it
            // even if the conversion to a managed string throws.
            IntPtr bstr = Marshal.SecureStringToBSTR(input);

            try
            {
                return Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.FreeBSTR(bstr);
            }
        }

        public static bool IsUnc(this string value)
        {
            // Only the two leading backslashes are tested; the rest of the path is not examined.
            return value != null && value.StartsWith(@"\\");
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            if (value == null)
            {
                return true;
            }

            // An empty string never enters the loop and so counts as whitespace, giving true.
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static string SubstringEx(this string text, int startIndex, int length)
        {
            Guard.AgainstNullOrEmpty(text, "text");

            // A startIndex equal to the length is allowed and yields "". The length is clipped to
            // the end of the text: for "abcdef" with start 4 and length 5, 4+5 > 6, so the length
            // becomes 2 and the result is "ef".
            return startIndex > text.Length
                ? throw new ArgumentOutOfRangeException(nameof(startIndex))
                : text.Substring(startIndex, startIndex + length > text.Length ? text.Length - startIndex : length);
        }

        public static string TruncateLongString(this string str, int length)
        {
            // The cut keeps exactly length characters and then adds "...", so "abcdef" with 3
            // gives "abc..." and the result is three characters longer than length.
            return str.Length <= length
                ? str
                : $"{str.Substring(0, length)}...";
        }

        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            var sb = new StringBuilder();

            int previousIndex = 0;
            // Text between matches is copied unchanged and newValue is appended for each match.
            // The search resumes after the matched text, so inserted text is never rescanned. For
            // "aXbx" with "x", "-" and OrdinalIgnoreCase, the result is "a-b-".
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            // This appends the tail after the last match; with no match at all, it appends the
            // whole string.
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        public static bool EqualsOrdinalNoCase(this string originator, string against)
        {
            // Two nulls count as equal; one null against a non-null gives false.
            if (originator == null && against == null)
            {
                return true;
            }
            return originator != null
                   && against != null
                   && originator.Equals(against, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSet(this string str)
        {
            // A null string gives false through the null-conditional, and so does any string made
            // only of whitespace.
            return !string.IsNullOrWhiteSpace(str?.Trim());
        }

        /// <summary>
        /// Ordinal comparison ignoring case, as opposed to EqualsCii below, which uses
        /// invariant-culture rules.
        /// </summary>
        public static bool EqualsCio(this string string1, string string2)
        {
            return string.Equals(string1, string2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool EqualsCii(this string string1, string string2)
        {
            return string.Equals(string1, string2, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool StartsWithCii(this string string1, string string2)
        {
            // A null string1 gives false instead of throwing.
            return string1 != null && string1.StartsWith(string2, StringComparison.InvariantCultureIgnoreCase);
        }

        public static string AppendDirectorySeparator(this string str)
        {
            // Null or empty input is returned unchanged, and a path that already ends with the
            // platform separator is not given a second one.
            return string.IsNullOrEmpty(str)
                ? str
                : str[str.Length - 1] == IO.Path.DirectorySeparatorChar
                    ? str
                    : str + IO.Path.DirectorySeparatorChar;
        }

        public static string Right(this string str, int length)
        {
            // A string shorter than length is returned whole. Otherwise the last length characters
            // are returned: "abcdef" with 2 gives "ef".
            if (str.Length < length)
            {
                return str;
            }
            return str.Substring(str.Length - length, length);
        }

        public static string Left(this string s, int length)
        {
            // Null passes through unchanged.
            return s == null || s.Length <= length ? s : s.Substring(0, length);
        }

        public static string F(this string format, params object[] args)
        {
            // Null or empty formats skip string.Format and are returned as they are.
            return string.IsNullOrEmpty(format) ? format : string.Format(format, args);
        }

        public static string EscapeCharsForFormatting(this string value)
        {
            // Doubling the braces lets arbitrary text be used as a format string literally: "{0}"
            // becomes "{{0}}" and formats back to "{0}".
            return !IsNullOrEmpty(value) ? value.Replace("{", "{{").Replace("}", "}}") : value;
        }

        public static string ToStringOrEmpty(this object value)
        {
            return value?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The separators are placed last so they can be passed as params; count caps how many
        /// parts are returned.
        /// </summary>
        public static string[] Split(this string value, int count, params char[] separators)
        {
            return value.Split(separators, count);
        }

        public static string[] Split(this string value, StringSplitOptions options, params string[] separators)
        {
            return value.Split(separators, options);
        }

        public static string[] Split(this string value, params string[] separators)
        {
            return value.Split(separators, StringSplitOptions.None);
        }

        public static string[] Split(this string value, StringSplitOptions options, params char[] separators)
        {
            return value.Split(separators, options);
        }

        public static int CompareTo(this string value, string other, StringComparison stringComparison)
        {
            return string.Compare(value, other, stringComparison);
        }

        public static string ToStringN(this double value, int digitsCount)
        {
            // "N" plus the digit count gives grouped output with fixed decimals. For example,
            // 1234.5 with 2 gives "1,234.50" under en-US; the current culture chooses the
            // separators.
            return value.ToString("N" + digitsCount, Globalization.CultureInfo.CurrentCulture);
        }

        public static string ToStringN(this decimal value, int digitsCount)
        {
            return value.ToString("N" + digitsCount, Globalization.CultureInfo.CurrentCulture);
        }

        public static string ToStringN(this int value, int digitsCount)
        {
            return value.ToString("N" + digitsCount, Globalization.CultureInfo.CurrentCulture);
        }

        public static string EscapeBraces(this string value)
        {
            // Same escaping as EscapeCharsForFormatting, but null is handled by the
            // null-conditional, and an empty string passes through unchanged.
            return value?.Replace("{", "{{").Replace("}", "}}");
        }
    }
}
