/*
 * Path helpers over Alphaleonis.Win32.Filesystem.Path, plus expansion of a leading %UserProfile%
 * placeholder in lists of paths.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Tools
{
    public static class XPath
    {
        public static string GetDirectoryName(string path)
        {
            return Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(path).ToStringOrEmpty();
        }
        
        public static string GetFileName(string path)
        {
            return Alphaleonis.Win32.Filesystem.Path.GetFileName(path).ToStringOrEmpty();
        }

        public static string GetPathRoot(string path)
        {
            return Alphaleonis.Win32.Filesystem.Path.GetPathRoot(path).ToStringOrEmpty();
        }

        public static IEnumerable<string> HandlePlaceHolders(this IEnumerable<string> paths, string pathToUserProfile)
        {
            pathToUserProfile = pathToUserProfile?.Trim('\\');
            var isUserProfileEmpty = string.IsNullOrEmpty(pathToUserProfile);
            // A null list yields an empty sequence.
            if (paths != null)
            {
                foreach (var i in paths)
                {
                    if (i?.StartsWith("%UserProfile%", StringComparison.OrdinalIgnoreCase) != true) yield return i;
                    else
                    {
                        // With no profile path, placeholder entries are dropped rather than
                        // returned unexpanded.
                        if (!isUserProfileEmpty)
                        {
                            yield return pathToUserProfile + i.Remove(0, "%UserProfile%".Length);
                        }
                    }
                }
            }
        }
    }
}
