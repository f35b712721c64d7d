/*
 * Decides whether a data unit looks ransomware-related by matching its file name, extension or
 * full path against wildcard criteria from the settings. The criteria are sorted once at
 * construction into three groups. Plain extension patterns become exact extension matchers,
 * patterns naming a single file become exact name matchers, and everything else stays a general
 * wildcard matcher. IsRansomware tries the exact name and extension groups before the wildcard
 * group.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.SharedEverywhere.Filtering;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business;

namespace VALSAFEN.Client.Core.Ransomware
{
    public class RansomwareDetector : IRansomwareDetector
    {
        private readonly List<WildcardMatcher> _wcMatchers = new List<WildcardMatcher>();
        private readonly List<FileNameMatcher> _fnMatchers = new List<FileNameMatcher>();
        private readonly List<FileExtensionMatcher> _feMatchers = new List<FileExtensionMatcher>();

        public RansomwareDetector(RansomwareSettings settings)
        {
            InitMatchers(settings);
        }

        private void InitMatchers(RansomwareSettings settings)
        {
            _wcMatchers.Clear();
            _fnMatchers.Clear();
            _feMatchers.Clear();
            foreach(var criteria in settings.Criterias.Select(item=>item.Wildcard))
            {
                // An extension pattern starts with "*.", has no other '*', no '?' and no
                // separator. "*.xyz" qualifies, but "*.x*" falls through to the later checks.
                var isFileExtension = criteria.StartsWith("*.")
                                      && criteria.LastIndexOf("*", System.StringComparison.Ordinal) == 0
                                      && criteria.IndexOf('?') == -1
                                      && criteria.IndexOf(Path.DirectorySeparatorChar) == -1;
                if(isFileExtension)
                {
                    _feMatchers.Add(new FileExtensionMatcher(criteria.TrimStart('*')));
                    continue;
                }

                // A file-name pattern, after its leading '*' is removed, begins with a separator
                // and has no '*' or '?' from index 1 on. With '\' as separator, "*\readme.txt" and
                // "\readme.txt" both become a FileNameMatcher for "readme.txt".
                var isFileName = criteria.TrimStart('*').StartsWith(Path.DirectorySeparatorChar.ToString())
                                && criteria.IndexOfAny(new[] { '*', '?' }, 1) == -1;
                if(isFileName)
                {
                    _fnMatchers.Add(new FileNameMatcher(criteria.TrimStart('*', Path.DirectorySeparatorChar)));
                    continue;
                }
                
                _wcMatchers.Add(new WildcardMatcher(criteria));
            }
        }
        public bool IsRansomware(DataUnit dataUnit)
        {
            var filePath = dataUnit.Path();
            var fileName = Path.GetFileName(filePath);
            // The name group is checked first, then the extension group, then wildcards over the
            // full path. The first match returns true.
            var res = _fnMatchers.Any(item => item.IsMatch(fileName));
            if(res)
                return true;
            var fileExtension = dataUnit.Extension;
            res = _feMatchers.Any(item=>item.IsMatch(fileExtension));
            if(res)
                return true;
            return _wcMatchers.Any(item => item.IsMatch(filePath));
        }
    }
}
