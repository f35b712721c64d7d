extern alias client;
#region Using Directives

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using client::VALSAFEN.SharedEverywhere;
using WixSharp;

#endregion

namespace VALSAFEN.Installer.WixSharp.Tools;

/// <summary>
/// A set of extension methods for <see cref="string"/> primitive data-type.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Checks if the string is null or empty and returns the given default if it is.
    /// </summary>
    /// <param name="value">The value to check.</param>
    /// <param name="defaultValue">The default value to return.</param>
    /// <returns>The default value if the value is null or empty, otherwise the actual value.</returns>
    public static string IfNotNullOrEmpty(this string value, string defaultValue)
    {
        // Only null or empty take the default; a whitespace-only value is returned as is.
        return value.IsNullOrEmpty() ? defaultValue : value;
    }

    /// <summary>
    /// Checks whether the specified <paramref name="source"/> string contains a certain value.
    /// </summary>
    /// <param name="source">The source string to check.</param>
    /// <param name="toCheck">The value to check against the source string.</param>
    /// <param name="comp">The string comparison type.</param>
    /// <returns>
    ///     <c>true</c> if the source contains the value we want to check, otherwise <c>false</c>.
    /// </returns>
    public static bool Contains(this string source, string toCheck, StringComparison comp)
    {
        // A null on either side gives false instead of the exception IndexOf would throw.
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

    /// <summary>
    /// The to secure string.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>A <see cref="SecureString"/> instance.</returns>
    public static SecureString ToSecureString(this string source)
    {
        // Both null and empty give null, not an empty SecureString.
        if (string.IsNullOrEmpty(source))
        {
            return null;
        }

        var secureString = new SecureString();

        foreach (var c in source)
        {
            secureString.AppendChar(c);
        }

        // Read-only so later holders cannot append to the secret.
        secureString.MakeReadOnly();

        return secureString;
    }

    /// <summary>
    /// The to insecure string.
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>The insecure string.</returns>
    public static string ToInsecureString(this SecureString input)
    {
        // The BSTR is freed in finally even if the conversion throws; the returned value is an
        // ordinary managed string.
        var ptr = Marshal.SecureStringToBSTR(input);
        try
        {
            return Marshal.PtrToStringBSTR(ptr);
        }
        finally
        {
            Marshal.FreeBSTR(ptr);
        }
    }

    /// <summary>
    /// Determines whether [is unc] [the specified value].
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>
    ///   <c>true</c> if [is unc] [the specified value]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsUnc(this string value)
    {
        // Checks only the two leading backslashes: "\\server\share" is true, "C:\data" is false.
        return value != null && value.StartsWith(@"\\");
    }

    /// <summary>
    /// Indicates whether a specified string is null, empty, or consists only of white-space characters.
    /// </summary>
    /// <param name="value">The string to test.</param>
    /// <returns>
    /// <c>true</c> if the <paramref name="value"/> parameter is null or <see cref="F:System.String.Empty"/>, or if 
    /// value consists exclusively of white-space characters.
    /// </returns>
    public static bool IsNullOrWhiteSpace(this string value)
    {
        // Same result as string.IsNullOrWhiteSpace; an empty string returns true.
        if (value == null)
        {
            return true;
        }

        for (var i = 0; i < value.Length; i++)
        {
            if (!char.IsWhiteSpace(value[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Calls <see cref="string.Substring(int, int)"/> over the provided
    /// string with startIndex and length arguments.
    /// If the requested length exceeds the end of the string,
    /// the substring is taken up to the end of the string.
    /// </summary>
    /// <param name="text">The string to truncate</param>
    /// <param name="startIndex">The index to use as starting point</param>
    /// <param name="length">How many chars should be included in the substring</param>
    /// <returns>The provided string truncated if its length is greater
    /// than the resulting start index plus length arguments. The ellipsis isn't
    /// appended to the string</returns>
    public static string SubstringEx(this string text, int startIndex, int length)
    {
        // An empty text also throws ArgumentNullException.
        if (string.IsNullOrEmpty(text))
        {
            throw new ArgumentNullException(nameof(text));
        }

        // startIndex equal to Length is allowed and yields an empty string. For "abcdef", 4, 10
        // the result is "ef".
        if (startIndex > text.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(startIndex)); 
        }

        return text.Substring(
            startIndex,
            startIndex + length > text.Length ? text.Length - startIndex : length);
    }

    /// <summary>
    /// Calls <see cref="Substring" /> over the provided
    /// string with startIndex and length arguments.
    /// If the resulting length of the substring is less than the provided
    /// string, ellipsis ('...') are appended at the end to indicate
    /// that the string have been truncated.
    /// </summary>
    /// <param name="str">The string to truncate</param>
    /// <param name="length">How many chars should be included in the substring</param>
    /// <returns></returns>
    public static string TruncateLongString(this string str, int length)
    {
        // A null str throws. For "abcdef", 3 the result is "abc...", three characters longer than
        // length.
        if (length >= str.Length)
        {
            return str;
        }

        return $"{str.Substring(0, length)}...";
    }

    /// <summary>
    /// Custom replacement methods with the comparison support.
    /// </summary>
    /// <param name="str">
    /// The string.
    /// </param>
    /// <param name="oldValue">
    /// The old value.
    /// </param>
    /// <param name="newValue">
    /// The new value.
    /// </param>
    /// <param name="comparison">
    /// The comparison.
    /// </param>
    /// <returns>
    /// The replaced string.
    /// </returns>
    public static string Replace(
        this string str,
        string oldValue,
        string newValue,
        StringComparison comparison)
    {
        // Searching resumes after each match, so a newValue containing oldValue is not replaced
        // again. For "aXbxc", "x", "-", OrdinalIgnoreCase the result is "a-b-c".
        var sb = new StringBuilder();

        var previousIndex = 0;
        var index = str.IndexOf(oldValue, comparison);
        while (index != -1)
        {
            sb.Append(str.Substring(previousIndex, index - previousIndex));
            sb.Append(newValue);
            index += oldValue.Length;
            previousIndex = index;
            index = str.IndexOf(oldValue, index, comparison);
        }

        sb.Append(str.Substring(previousIndex));

        return sb.ToString();
    }

    /// <summary>
    ///  Determines whether two strings match, ignoring case.
    /// </summary>
    /// <param name="originator">The string to begin searching.</param>
    /// <param name="against">The string to search within.</param>
    /// <returns>
    /// Returns true or false whether the string values match.
    /// </returns>
    public static bool EqualsOrdinalNoCase(this string originator, string against)
    {
        // Two nulls count as equal, one null as different.
        if (originator == null && against == null)
        {
            return true;
        }

        if (originator == null || against == null)
        {
            return false;
        }

        return originator.Equals(against, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Appends the backslash to the string if needed.
    /// </summary>
    /// <param name="str">The string to check.</param>
    /// <returns>The string with an appended backslash.</returns>
    public static string AppendBackslash(this string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }

        // Only Path.DirectorySeparatorChar counts, so "C:/" still gets a backslash appended.
        if (str[str.Length - 1] == Path.DirectorySeparatorChar)
        {
            return str;
        }

        return str + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Returns a substring of str.
    /// </summary>
    /// <param name="str">
    /// The string.
    /// </param>
    /// <param name="length">
    /// The length.
    /// </param>
    /// <returns>
    /// The the substring.
    /// </returns>
    public static string Right(this string str, int length)
    {
        // A length longer than the string gives empty, not the whole string. For "abcdef", 2 the
        // result is "ef".
        if (str.Length < length)
        {
            return string.Empty;
        }

        return str.Substring(str.Length - length, length);
    }

    /// <summary>
    /// Shortcut for string.Format. Returns format if args are empty or null.
    /// </summary>
    /// <param name="format">
    /// The format.
    /// </param>
    /// <param name="args">
    /// The args.
    /// </param>
    /// <returns>
    /// The formatted stirng.
    /// </returns>
    public static string F(this string format, params object[] args)
    {
        // Null or empty formats are returned unformatted. Literal braces must be doubled because
        // string.Format runs otherwise.
        return string.IsNullOrEmpty(format) ? format : string.Format(format, args);
    }

    /// <summary>
    /// Returns a string representation of an object or empty string if the value is null.
    /// </summary>
    /// <param name="value">
    /// The value.
    /// </param>
    /// <returns>
    /// The to <see cref="string"/>
    /// </returns>
    public static string ToStringOrEmpty(this object value)
    {
        return value != null ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Returns an array of strings by splitting the input value.
    /// </summary>
    /// <param name="value">
    /// The input value.
    /// </param>
    /// <param name="count">
    /// The number of items in the returned value.
    /// </param>
    /// <param name="separators">
    /// The separators split the input value.
    /// </param>
    /// <returns>
    /// The splited value.
    /// </returns>
    public static string[] Split(this string value, int count, params char[] separators)
    {
        // count caps the array size and the last element keeps the remainder: "a;b;c" with 2 gives
        // "a" and "b;c".
        return value.Split(separators, count);
    }

    /// <summary>
    /// Returns an array of strings by splitting the input value.
    /// </summary>
    /// <param name="value">
    /// The input value.
    /// </param>
    /// <param name="options">
    /// The options.
    /// </param>    /// 
    /// <param name="separators">
    /// The separators split the input value.
    /// </param>
    /// <returns>
    /// The splited value.
    /// </returns>
    public static string[] Split(this string value, StringSplitOptions options, params string[] separators)
    {
        return value.Split(separators, options);
    }

    /// <summary>
    /// Returns an array of strings by splitting the input value.
    /// </summary>
    /// <param name="value">
    /// The input value.
    /// </param>
    /// <param name="separators">
    /// The separators split the input value.
    /// </param>
    /// <returns>
    /// The splited value.
    /// </returns>
    public static string[] Split(this string value, params string[] separators)
    {
        return value.Split(separators, StringSplitOptions.None);
    }

    /// <summary>
    /// Returns an array of strings by splitting the input value.
    /// </summary>
    /// <param name="value">
    /// The input value.
    /// </param>
    /// <param name="options">
    /// The options.
    /// </param>
    /// <param name="separators">
    /// The separators split the input value.
    /// </param>
    /// <returns>
    /// The splited value.
    /// </returns>
    public static string[] Split(this string value, StringSplitOptions options, params char[] separators)
    {
        return value.Split(separators, options);
    }

    /// <summary>
    /// Compares the value with another one.
    /// </summary>
    /// <param name="value">The string instance.</param>
    /// <param name="other">Another string</param>
    /// <param name="stringComparison">Comparison type.</param>
    /// <returns>0 if the strings are equal,
    /// 1 if <code>value</code> is greated and -1 otherwise</returns>
    public static int CompareTo(this string value, string other, StringComparison stringComparison)
    {
        return string.Compare(value, other, stringComparison);
    }

    /// <summary>
    /// Tries to decrypt the provided value. If the decryption is not successful
    /// returns the actual string value.
    /// </summary>
    /// <param name="value">The string instance.</param>
    /// <param name="passPhrase">Pass phrase required for AES decryption.</param>
    /// <returns>Decrypted value or an actual value if the decryption is not successful.</returns>
    public static string TryDecryptOrGetValue(
        this string value,
        string passPhrase = default)
    {
        try
        {
            // Only FormatException falls back to the raw value; other decryption errors propagate.
            return StringEncryption.Decrypt(value, passPhrase);
        }
        catch (FormatException)
        {
            // The value is not necessarily encrypted,
            // forbid the decryption exception.
            return value;
        }
    }

    /// <summary>
    /// Converts a value to a <see cref="bool"/> or returns false.
    /// </summary>
    /// <param name="value">The value converting from.</param>
    /// <returns>True or false.</returns>
    public static bool ToBool(this object value)
    {
        // "True" or "false" in any case are parsed; null or any other text gives false.
        return bool.TryParse(value?.ToString(), out var res) && res;
    }
}
