using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

// ReSharper disable once CheckNamespace
namespace System
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string @this) => String.IsNullOrEmpty(@this);
        public static string OrIfEmpty(this string @this, string that) => IsNullOrEmpty(@this) ? that : @this;

        // https://msdn.microsoft.com/en-us/library/system.string.indexof.aspx
        public static bool Contains(this string source, string toCheck, StringComparison comp) => source != null && toCheck != null && source.IndexOf(toCheck, comp) >= 0;

        public static System.Security.SecureString ToSecureString(this string that)
        {
            // Empty input yields null rather than an empty SecureString, so callers must handle
            // null.
            if (String.IsNullOrEmpty(that))
                return null;

            var @this = new System.Security.SecureString();
            foreach (var ch in that)
                @this.AppendChar(ch);
            // Read-only stops later AppendChar calls from changing the secret.
            @this.MakeReadOnly();
            return @this;
        }

        public static string ToInsecureString(this System.Security.SecureString that)
        {
            if (that == null) return null;
            // The BSTR holds the secret in unmanaged memory, so it is freed in finally even if the
            // conversion throws.
            var valuePtr = Marshal.SecureStringToBSTR(that);
            try
            {
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                Marshal.FreeBSTR(valuePtr);
            }
        }

        /// <summary>
        ///  Determines whether the specified string is largely in UNC format.
        /// </summary>
        /// <param name="this">
        ///     The string to test.
        /// </param>
        /// <returns>
        ///  	<c>true</c> if the specified string is UNC; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUnc(this string @this) => @this != null && @this.StartsWith(@"\\");

        public static bool IsNullOrWhiteSpace(this string @this)
        {
            if (@this == null)
                return true;

            for (int i = 0; i < @this.Length; ++i)
            {
                if (!char.IsWhiteSpace(@this[i]))
                    return false;
            }

            return true;
        }

        public static string SubstringEx(this string @this, int startIndex, int length)
        {
            // Null or empty input is rejected before any index checks.
            Guard.AgainstNullOrEmpty(@this, "value");

            // A startIndex equal to Length is allowed and yields an empty string; a negative
            // startIndex is left to Substring to reject.
            if (startIndex > @this.Length)
                throw new ArgumentOutOfRangeException("startIndex");

            var endIndex = startIndex + length;

            // The length is clamped to the end, so asking for 10 chars from index 3 of "abcdef"
            // returns "def".
            if (endIndex > @this.Length)
                endIndex = @this.Length;

            return @this.Substring(startIndex, endIndex - startIndex);
        }

        public static string TruncateLongString(this string @this, int messageTruncateWidth)
        {
            // A string longer than the width is cut to the width and ends with "...", as the
            // other copies do; a string at or under the width is returned unchanged.
            return messageTruncateWidth < @this.Length ? string.Format("{0}{1}", @this.Substring(0, messageTruncateWidth), "...") : @this;
        }

        /// <summary>
        /// Replaces every occurrence using the given comparison, so case-insensitive matching is
        /// possible; an empty oldString makes IndexOf match at the same index forever.
        /// </summary>
        public static string Replace(this string source, string oldString, string newString, StringComparison comp)
        {
            var sb = new StringBuilder();
            var previousIndex = 0;
            var index = source.IndexOf(oldString, comp);
            while (index != -1)
            {
                sb.Append(source.Substring(previousIndex, index - previousIndex));
                sb.Append(newString);
                // Searching resumes after the replaced text, so a newString that contains
                // oldString is not replaced again.
                index += oldString.Length;
                previousIndex = index;

                index = source.IndexOf(oldString, index, comp);
            }
            // The tail after the last match is always appended; with no match this copies the
            // whole source.
            sb.Append(source.Substring(previousIndex));

            return sb.ToString();
        }

        public static bool EqualsOrdinalNoCase(this string @this, string that) => 
            @this == null && that == null || @this != null && that != null && @this.Equals(that, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Trimming first means a string of only whitespace counts as not set.
        /// </summary>
        public static bool IsSet(this string @this) => !string.IsNullOrWhiteSpace(@this?.Trim());

        public static bool EqualsCio(this string @this, string that) => string.Equals(@this, that, StringComparison.OrdinalIgnoreCase);

        public static bool EqualsCii(this string @this, string that) => string.Equals(@this, that, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Does the specified value starts with the specified value?
        /// </summary>
        /// <param name="this">This value.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if @this starts with the specified string, case insensitive.</returns>
        public static bool StartsWithCii(this string @this, string value)
        {
            return @this != null && @this.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Appends the current <see cref="DirectorySeparatorChar"/> if it is not already appended.
        /// </summary>
        /// <returns>A string that is guaranteed to end with the correct separator char.</returns>
        public static string AppendDirectorySeparator(this string @this)
        {
            if (String.IsNullOrEmpty(@this))
                return @this;

            // Only the platform separator is checked, so a path ending in the alternate separator
            // gets another one appended.
            return @this[@this.Length - 1] == Path.DirectorySeparatorChar ? @this : @this + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Returns a Right portion of the string.
        /// </summary>
        /// <param name="this">This string.</param>
        /// <param name="length">Size of the portion of the string to return.</param>
        /// <returns>string contains the specified portion of this string or the entire string if it is over size.</returns>
        public static string Right(this string @this, int length)
        {
            // Returns the whole string when it is shorter than length; for "abcdef" and 2 this
            // yields "ef".
            return @this.Length < length ? @this : @this.Substring(@this.Length - length, length);
        }

        public static string Left(this string @this, int length)
        {
            // Null passes through; "abcdef" with 3 yields "abc".
            return @this == null || !(@this.Length > length) ? @this : @this.Substring(0, length);
        }

        /// <summary>
        ///     Shorthand for <see cref="string.Format(string,object[])"/> for format operations. This way the <c>string.Format</c> call
        ///     can be replaced with something clearer, <c>"My name is {0}".F(name)</c>.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>The formatted string.</returns>
        public static string F(this string format, params object[] args)
        {
            // Null or empty format strings are returned as is instead of throwing.
            return String.IsNullOrEmpty(format) ? format : String.Format(format, args);
        }

        public static string EscapeCharsForFormatting(this string @this)
        {
            // Doubling braces lets the text pass through String.Format as literal content.
            return IsNullOrEmpty(@this) ? @this : @this.Replace(@"{", @"{{").Replace(@"}", @"}}");
        }

        public static string ToStringOrEmpty(this object that) => that == null ? String.Empty : that.ToString();

        public static string[] Split(this string @this, int count, params char[] separator) => @this.Split(separator, count);

        public static string[] Split(this string @this, StringSplitOptions splitOptions, params string[] separator) => @this.Split(separator, splitOptions);

        public static string[] Split(this string @this, params string[] separator) => @this.Split(separator, StringSplitOptions.None);

        public static string[] Split(this string @this, StringSplitOptions splitOptions, params char[] separator) => @this.Split(separator, splitOptions);

        public static int CompareTo(this string strA, string strB, StringComparison comparisonType) => string.Compare(strA, strB, comparisonType);

        /// <summary>
        /// Precision 2 on 1234.5 gives "1,234.50" under a culture using comma grouping.
        /// </summary>
        public static string ToStringN(this double that, int precision) => that.ToString("N" + precision.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);

        public static string ToStringN(this decimal that, int precision) => that.ToString("N" + precision.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);

        public static string ToStringN(this int that, int precision) => that.ToString("N" + precision.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        public static string EscapeBraces(this string @this) => @this?.Replace(@"{", @"{{").Replace(@"}", @"}}");
    }
}
