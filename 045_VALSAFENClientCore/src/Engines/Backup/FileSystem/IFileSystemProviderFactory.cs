/*
 * Creates a new IFileSystemProvider and takes no arguments.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    public interface IFileSystemProviderFactory
    {
        IFileSystemProvider Create();
    }
}
