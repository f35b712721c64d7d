using System.IO;

namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Reads file contents for backup through an abstraction that can be replaced.
    /// </summary>
    public interface IFileReader
    {
        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        Stream Open(DataUnit file);
        bool Exists(string path);
    }
}
