/*
 * Exposes the native wrapper's base directory and library-load flag, and reads the version of the
 * native DLL. The version comes from the file's version resource, cut down to its leading numeric
 * part so that Version.Parse accepts it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Ixvetor.SlimPlatform.Wrapper
{
    public static class Tools
    {
        public static string BaseDirectoryPath => JalleroWrapper.BaseDirectoryPath;

        public static bool LibsWasLoadedIntoCurrentProcess => JalleroWrapper.LibsWasLoadedIntoCurrentProcess;

        public static Version GetCurrentVersion()
        {
            try
            {
                var path = JalleroWrapper.DllPath;
                // A missing DLL gives null rather than an exception.
                if (File.Exists(path))
                {
                    var fvi = FileVersionInfo.GetVersionInfo(path);
                    var validVersion = new Regex(@"^\d+(\.\d+)*");
                    var goodVersionMatch = validVersion.Match(fvi.FileVersion);
                    var goodVersionString = goodVersionMatch.Value;

                    // If the version string does not start with a digit, the match is empty and
                    // the whole string goes to Version.Parse.
                    return Version.Parse(string.IsNullOrEmpty(goodVersionString) ? fvi.FileVersion : goodVersionString);
                }

                return null;
            }
            catch (FileLoadException)
            {
                return null;
            }
        }
    }
}
