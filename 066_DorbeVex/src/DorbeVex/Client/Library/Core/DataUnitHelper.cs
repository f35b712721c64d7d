/*
 * Strips whatever comes before the drive letter of a path.
 */
namespace DorbeVex.Client.Library.Core
{
    using System;

    internal static class DataUnitHelper
    {
        public static string TrimStartSystemName(this string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return path;
            }

            var ix = path.IndexOf(':');
            if (ix == -1)
            {
                return path;
            }

            // Starts one character before the first colon. For example, @"\\?\C:\data" gives
            // @"C:\data". Paths that are null, empty or have no colon come back unchanged.
            return path.Substring(ix - 1);
        }
    }
}
