using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    public abstract class Filter<T>
    {
        public abstract bool IsMatch(T value);
    }

    /// <summary>
    /// Matches file names by their extension, ignoring case; the extensions are given without
    /// their dot, e.g. "txt","doc" match "a.DOC".
    /// </summary>
    public class FilterExtension : Filter<string>
    {
        private const string PatternFormat = @"\.(?:{0})$";
        private readonly Regex _regex;

        public FilterExtension(params string[] extensions)
        {
            Guard.AgainstNull(extensions, "extensions");

            Extensions = extensions;
            _regex = new Regex(string.Format(PatternFormat, string.Join("|", extensions.Select(Regex.Escape))), RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public string[] Extensions { get; }

        public override bool IsMatch(string value)
        {
            return _regex.IsMatch(value);
        }

        public override string ToString()
        {
            return string.Join(", ", Extensions);
        }
    }

    /// <summary>
    /// Matches whole names, ignoring case, such as the folder names a scan skips.
    /// </summary>
    public class FilterName : Filter<string>
    {
        private readonly string[] _names;
        private readonly HashSet<string> _set;

        public FilterName(params string[] names)
        {
            Guard.AgainstNull(names, "names");

            _names = names;
            _set = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);
        }

        public override bool IsMatch(string value)
        {
            return _set.Contains(value);
        }

        public IEnumerable<string> GetNames()
        {
            return _names;
        }
    }

    /// <summary>
    /// Matches a size in bytes between the two bounds, both inclusive.
    /// </summary>
    public class FilterSize : Filter<long>
    {
        private readonly ulong _minBytes;
        private readonly ulong _maxBytes;

        public FilterSize(FileSize minSize, FileSize maxSize)
        {
            Guard.AgainstNull(minSize, "minSize");
            Guard.AgainstNull(maxSize, "maxSize");

            _minBytes = ToBytes(minSize);
            _maxBytes = ToBytes(maxSize);
            if (_minBytes > _maxBytes) { throw new ArgumentException("The minimal size must be lower than the maximum size."); }

            MinSize = minSize;
            MaxSize = maxSize;
        }

        public FileSize MinSize { get; }

        public FileSize MaxSize { get; }

        public override bool IsMatch(long value)
        {
            return value >= 0 && _minBytes <= (ulong)value && (ulong)value <= _maxBytes;
        }

        /// <summary>
        /// Each unit is 1024 of the one before it: 1 KB is 1024 bytes, 1 MB is 1024 KB.
        /// </summary>
        private static ulong ToBytes(FileSize size)
        {
            return size.Size << (10 * (int)size.Unit);
        }
    }
}
