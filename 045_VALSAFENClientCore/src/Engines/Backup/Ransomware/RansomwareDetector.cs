using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALSAFEN.SharedEverywhere.Filtering;

namespace VALSAFEN.Client.Core.Engines.Backup.Ransomware
{
    /// <summary>
    /// Detects files that match the ransomware criteria.
    /// </summary>
    public class RansomwareDetector : IRansomwareDetector
    {
        readonly List<WildcardMatcher> _wcMatchers = new List<WildcardMatcher>();
        readonly List<FileNameMatcher> _fnMatchers = new List<FileNameMatcher>();
        readonly List<FileExtensionMatcher> _feMatchers = new List<FileExtensionMatcher>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RansomwareDetector"/> class.
        /// </summary>
        public RansomwareDetector(RansomwareSettings settings)
        {
            InitMatchers(settings);
        }

        private void InitMatchers(RansomwareSettings settings)
        {
            _wcMatchers.Clear();
            _fnMatchers.Clear();
            _feMatchers.Clear();

            // Each criterion goes to exactly one matcher list. The two plain-string kinds are
            // split off so they can use exact ordinal compares instead of wildcard matching.
            var wildcards = settings.Criterias.Select(item => item.Wildcard);
            foreach (var item in wildcards)
            {
                // Extension-only patterns have a single leading star, no '?' and no separator. For
                // example "*.locked" is stored as ".locked".
                if (item.StartsWith("*.")
                    && item.LastIndexOf("*", System.StringComparison.Ordinal) == 0
                    && item.IndexOf('?') == -1 //wildcard pattern
                    && item.IndexOf(Path.DirectorySeparatorChar) == -1) //path as string
                {
                    _feMatchers.Add(
                        new FileExtensionMatcher(
                            item.TrimStart('*')));
                }
                else if (item.TrimStart('*').StartsWith(Path.DirectorySeparatorChar.ToString())
                         && item.IndexOfAny(new[] { '*', '?' }, 1) == -1) // wildcard pattern
                {
                    _fnMatchers.Add(
                        new FileNameMatcher(
                            item.TrimStart('*', Path.DirectorySeparatorChar)));
                }
                else
                {
                    // Anything else, including patterns with a directory part, is matched against
                    // the full path.
                    _wcMatchers.Add(new WildcardMatcher(item));
                }
            }
        }

        /// <summary>
        /// Checks the file name, extension and path of the data unit against the criteria.
        /// </summary>
        public bool IsRansomware(DataUnit dataUnit)
        {
            // Checks run from cheapest to most general. The first hit returns true.
            var filePath = dataUnit.Path();

            //wildcards for FileName
            var fileName = Path.GetFileName(filePath);
            if (_fnMatchers.Any(item => item.IsMatch(fileName)))
            { return true; }

            //wildcards for extension
            var fileExtension = dataUnit.Extension;
            if (_feMatchers.Any(item => item.IsMatch(fileExtension)))
            { return true; }

            //wildcards for FilePath
            return _wcMatchers.Any(item => item.IsMatch(filePath));
        }
    }

    /// <summary>
    /// Helping implementation of matchers
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{_fileName}")]
    public class FileNameMatcher : IMatcher
    {
        private readonly string _fileName;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileNameMatcher"/> class.
        /// </summary>
        public FileNameMatcher(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Implementation
        /// </summary>
        public bool IsMatch(string value)
        {
            // The comparison is ordinal and case-sensitive, so "README.TXT" does not match
            // "readme.txt".
            return string.CompareOrdinal(value, _fileName) == 0;
        }
    }

    /// <summary>
    /// Helping implementation of matchers
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{_fileExtension}")]
    public class FileExtensionMatcher : IMatcher
    {
        private readonly string _fileExtension;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileExtensionMatcher"/> class.
        /// </summary>
        public FileExtensionMatcher(string fileExtension)
        {
            _fileExtension = fileExtension;
        }

        /// <summary>
        /// Implementation
        /// </summary>
        public bool IsMatch(string value)
        {
            // The comparison is ordinal and case-sensitive. The value must include the leading
            // dot, as stored by InitMatchers.
            return string.CompareOrdinal(value, _fileExtension) == 0;
        }
    }
}
