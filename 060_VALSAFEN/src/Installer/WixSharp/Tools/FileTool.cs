/*
 * Copies the given files into a new folder under the system temp directory, named with a fresh
 * GUID, and returns the copies' paths in argument order.
 */
using System.Collections.Generic;
using System.IO;

namespace VALSAFEN.Installer.WixSharp.Tools
{
    internal static class FileTool
    {
        public static IReadOnlyCollection<string> CopyToTemp(params string[] sourceFiles)
        {
            string tempPath = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempPath);
            var destFiles = new string[sourceFiles.Length];
            for (int i = 0; i < sourceFiles.Length; i++)
            {
                // Only the file name is kept. Two sources with the same name therefore land on one
                // path, and because overwrite is true, the later copy replaces the earlier one.
                string destFile = Path.Combine(tempPath, Path.GetFileName(sourceFiles[i]));
                File.Copy(sourceFiles[i], destFile, true);
                destFiles[i] = destFile;
            }
            return destFiles;
        }
    }
}
