using System.Globalization;
using System.IO;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Keys of the fileset tree: the root entry, under which each path's parts hang (the separator,
    /// as 045's Fileset names its root).
    /// </summary>
    public static class FilesetEntriesProvider
    {
        public static readonly string RootKey = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);
    }
}
