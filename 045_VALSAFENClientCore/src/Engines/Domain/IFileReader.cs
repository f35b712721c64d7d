/*
 * Opens a data unit's content as a stream and checks whether a path exists.
 */
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IFileReader
    {
        Stream Open(DataUnit file);
        bool Exists(string path);
    }
}
