using DorbeVex.Client.Library.Pinvoke;
using System.Collections.Generic;
using System.IO;

namespace VALSAFEN.Client.Core.AppServices
{
    public static class FileInfoService
    {
        /// <summary>
        /// Gets the file type from any given file path
        /// </summary>
        /// <param name="filename">The file path and name are both required due to some file types are hidden</param>
        /// <returns>Description of the file that will help end user identify it better.</returns>
        public static string GetFileTypeDescriptionByPath(string filename)
        {
            // Null, empty or extensionless paths give an empty string.
            string result = string.Empty;
            if (!string.IsNullOrEmpty(filename))
            {
                string extension = Path.GetExtension(filename);
                result = GetFileTypeDescriptionByExtension(extension);
            }

            return result;
        }

        /// <summary>
        /// Cache shared by all callers and compared without case, so .TXT and .txt share one entry;
        /// the Dictionary is not locked for calls from many threads.
        /// </summary>
        private static readonly Dictionary<string, string> extensions =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets a description of a file type purely based on it's extension
        /// </summary>
        /// <param name="extension">Filename extension in the form: .file</param>
        /// <returns>Description of the filetype associated</returns>
        public static string GetFileTypeDescriptionByExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return string.Empty;
            }

            if (extensions.TryGetValue(extension, out var description))
            {
                return description;
            }

            // USEFILEATTRIBUTES lets the shell name the type from the extension alone; the file
            // need not exist.
            var info = Win32Api.GetIconInfo(extension, Win32Api.SHGFI.SHGFI_TYPENAME | Win32Api.SHGFI.SHGFI_USEFILEATTRIBUTES);
            description = info.szTypeName;
            // Add throws if the same extension was stored between the lookup and here.
            extensions.Add(extension, description);

            return description;
        }
    }
}
