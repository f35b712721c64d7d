using System;
using System.Linq;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    /// <summary>
    /// The personal folders of the user the process runs as, which the smart scanner looks through.
    /// </summary>
    public static class FolderHelper
    {
        public static string[] GetPersonalFolders()
        {
            return new[]
                {
                    Environment.SpecialFolder.MyDocuments, Environment.SpecialFolder.MyPictures,
                    Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyVideos,
                    Environment.SpecialFolder.Desktop, Environment.SpecialFolder.Favorites
                }
                .Select(Environment.GetFolderPath)
                .Where(folder => !string.IsNullOrEmpty(folder))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
