/*
 * Matches a value against one stored extension using exact, case-sensitive ordinal comparison.
 * RansomwareDetector builds these with the dot kept, so "*.xyz" stores ".xyz".
 */
using System.Diagnostics;
using VALSAFEN.SharedEverywhere.Filtering;

namespace VALSAFEN.Client.Core.Ransomware
{
    [DebuggerDisplay("{_fileExtension}")]
    public class FileExtensionMatcher : IMatcher
    {
        private readonly string _fileExtension;

        public FileExtensionMatcher(string fileExtension)
        {
            _fileExtension = fileExtension;
        }

        public bool IsMatch(string value)
        {
            return string.CompareOrdinal(value, _fileExtension) == 0;
        }
    }
}
