using System;


namespace VALSAFEN.Client.Core.Engines.Tools
{
    /// <summary>
    /// Brings a path to the single form in which it is looked up or restored.
    /// </summary>
    public sealed class PathKeyNormalizer
    {
        private const char Separator = '\\';
        private const char ForeignSeparator = '/';
        private const char VolumeSeparator = ':';

        /// <summary>The verbatim prefix of a long path.</summary>
        private const string LongPathPrefix = @"\\?\";

        private const string LongPathUncPrefix = @"\\?\UNC\";

        /// <summary>The share prefix of a UNC path.</summary>
        private const string UncPrefix = @"\\";

        private readonly Func<string, string> _resolveMappedToUnc;

        /// <param name="resolveMappedToUnc">
        /// Resolves a path on a mapped drive to its UNC form; an empty answer keeps the path as it is.
        /// </param>
        public PathKeyNormalizer(Func<string, string> resolveMappedToUnc = null)
        {
            _resolveMappedToUnc = resolveMappedToUnc;
        }

        /// <summary>The key of <paramref name="path"/>; an empty or null path gives an empty key.</summary>
        public string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Forward slashes are turned into backslashes first, so every later step only has to
            // look for one separator.
            var key = path.Replace(ForeignSeparator, Separator);

            // The order matters: the verbatim prefix must go before collapsing, or "\\?\UNC\"
            // would be misread, and the UNC prefix must be restored before a mapping is resolved.
            key = StripLongPathPrefix(key);
            key = CollapseSeparators(key);
            key = RestoreLostUncPrefix(key);
            key = ResolveMapping(key);
            key = TrimTrailingSeparators(key);

            return key;
        }

        // The verbatim prefix is dropped; a verbatim UNC path gets its plain UNC prefix back.
        private static string StripLongPathPrefix(string path)
        {
            // "\\?\UNC\host\share" becomes "\\host\share"; the prefix is matched without regard to
            // case.
            if (path.StartsWith(LongPathUncPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return UncPrefix + path.Substring(LongPathUncPrefix.Length);
            }

            if (!path.StartsWith(LongPathPrefix, StringComparison.Ordinal))
            {
                return path;
            }

            return path.Substring(LongPathPrefix.Length);
        }

        // Collapses doubled separators, keeping the leading pair of a UNC path.
        private static string CollapseSeparators(string path)
        {
            var isUnc = path.StartsWith(UncPrefix, StringComparison.Ordinal);
            // The leading pair of a UNC path is set aside, so collapsing cannot shrink "\\host" to
            // "\host"; "C:\\a\\\b" becomes "C:\a\b".
            var body = isUnc ? path.Substring(UncPrefix.Length) : path;

            var collapsed = new System.Text.StringBuilder(path.Length);
            if (isUnc)
            {
                collapsed.Append(UncPrefix);
            }

            var previousWasSeparator = false;
            foreach (var character in body)
            {
                if (character == Separator && previousWasSeparator)
                {
                    continue;
                }

                collapsed.Append(character);
                previousWasSeparator = character == Separator;
            }

            return collapsed.ToString();
        }

        // A path with neither a volume nor a UNC prefix is taken as a share that lost its prefix.
        private static string RestoreLostUncPrefix(string path)
        {
            // Any colon counts as a volume, so "C:\a" is kept, while "host\share" becomes
            // "\\host\share".
            if (path.IndexOf(VolumeSeparator) >= 0 || path.StartsWith(UncPrefix, StringComparison.Ordinal))
            {
                return path;
            }

            return UncPrefix + path.TrimStart(Separator);
        }

        private string ResolveMapping(string path)
        {
            if (_resolveMappedToUnc == null)
            {
                return path;
            }

            var unc = _resolveMappedToUnc(path);

            // A resolved UNC path is brought to backslashes again, because the resolver may answer
            // with forward slashes.
            return string.IsNullOrEmpty(unc) ? path : unc.Replace(ForeignSeparator, Separator);
        }

        private static string TrimTrailingSeparators(string path)
        {
            var trimmed = path.TrimEnd(Separator);

            // A path of separators only, such as "\\", is returned unchanged instead of becoming
            // empty.
            if (trimmed.Length == 0)
            {
                return path;
            }

            // A bare drive root keeps its separator: "C:" names the current directory of that drive, not its root.
            if (trimmed.Length == 2 && trimmed[1] == VolumeSeparator)
            {
                return trimmed + Separator;
            }

            return trimmed;
        }

        /// <summary>The comparer of a restore path: ordinal and case-insensitive, like the file system.</summary>
        public static readonly StringComparer KeyComparer = StringComparer.OrdinalIgnoreCase;
    }
}
