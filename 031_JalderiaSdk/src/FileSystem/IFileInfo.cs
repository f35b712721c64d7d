/*
 * Describes a file by its length, its containing directory and a Stream over its contents, on top
 * of the item and location members.
 */
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
    public interface IFileInfo : IFileSystemItemInfo, ILocationItemInfo
    {
        // Properties

        long Length { get; }
        IDirectoryInfo Directory { get; }

        // Methods

        Stream GetStream();
    }
}
