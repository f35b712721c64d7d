/*
 * Predicate filters for scanning: by file extension, by exact file name and by size range. Both
 * string filters join their list into one case-insensitive regular expression with alternation.
 * The size filter converts its bounds to bytes once and compares inclusively.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DorbeVex.Common;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Library.FileSystem.SmartScanner
{
    public abstract class Filter<T>
    {
        public abstract bool IsMatch(T value);
    }

    public class FilterExtension : Filter<string>
    {
        /// <summary>
        /// Extensions "jpg" and "png" give \.(?i:)(?:jpg|png)$, which matches "photo.PNG" but not
        /// "png.txt".
        /// </summary>
        private const string patternFormat = @"\.(?i:)(?:{0})$";
        private readonly Regex regex;
        private readonly string[] extensions;

        public FilterExtension(params string[] extensions)
        {
            Guard.AgainstNull(extensions, "extensions");

            this.extensions = extensions;
            regex = new Regex(string.Format(patternFormat, string.Join("|", extensions)), RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public string[] Extensions { get { return extensions; } }

        public string ExtensionsString
        {
            get
            {
                return string.Join(", ", extensions);
            }
        }

        public override bool IsMatch(string value)
        {
            return regex.IsMatch(value);
        }

        public override string ToString()
        {
            return ExtensionsString;
        }
    }

    public class FilterName : Filter<string>
    {
        private string[] names;
        /// <summary>
        /// Anchored at both ends, so a name must match the whole value, e.g. "thumbs.db" does not
        /// match "old_thumbs.db".
        /// </summary>
        private const string patternFormat = @"^({0})$";
        private readonly Regex regex;

        public FilterName(params string[] names)
        {
            Guard.AgainstNull(names, "names");
            // Escaping works in place on the caller's array, so Names returns the escaped form,
            // e.g. "x$" becomes "x\$".
            EscapeCharacters(names);

            this.names = names;
            regex = new Regex(string.Format(patternFormat, string.Join("|", names)), RegexOptions.IgnoreCase);
        }

        private void EscapeCharacters(string[] names)
        {
            for (int i = 0; i < names.Length; i++)
			{
                if (names[i].Contains("$"))
                {
                    names[i] = names[i].Replace("$", @"\$");
                }
			}
        }

        public override bool IsMatch(string value)
        {
            return regex.IsMatch(value);
        }
        
        public string[] Names { get { return names; } }
    }

    public class FilterSize : Filter<ulong>
    {
        private FileSize minSize;
        private FileSize maxSize;

        private ulong minBytes;
        private ulong maxBytes;

        private string validationMessage = "The minimal size must be lower than the maximum size.";

        public FilterSize(FileSize minSize, FileSize maxSize)
        {
            Guard.AgainstNull(minSize, "minSize");
            Guard.AgainstNull(maxSize, "maxSize");

            minBytes = minSize.ToBytes();
            maxBytes = maxSize.ToBytes();

            // A minimum above the maximum throws ArgumentException; equal bounds are allowed and
            // match exactly one size.
            Guard.Against(minBytes > maxBytes).With<ArgumentException>(validationMessage);

            this.minSize = minSize;
            this.maxSize = maxSize;
        }

        public override bool IsMatch(ulong value)
        {
            return minBytes <= value && value <= maxBytes;
        }

        public FileSize MinSize { get { return minSize; } }
        public FileSize MaxSize { get { return maxSize; } }
    }
}
