/*
 * Matches a value against one stored file name by exact, case-sensitive ordinal equality. No
 * wildcards apply, so "a.txt" does not match "A.TXT".
 */
using System.Diagnostics;
using VALSAFEN.SharedEverywhere.Filtering;

namespace VALSAFEN.Client.Core.Ransomware
{
    [DebuggerDisplay("{_fileName}")]
    public class FileNameMatcher: IMatcher
    {
        private readonly string _fileName;

        public FileNameMatcher(string fileName)
        {
            _fileName = fileName;
        }

        public bool IsMatch(string value)
        {
            return string.CompareOrdinal(value, _fileName) == 0;
        }
    }
}
