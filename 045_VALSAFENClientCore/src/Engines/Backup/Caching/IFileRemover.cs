/*
 * A single-method abstraction for deleting a file by path.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface IFileRemover
    {
        void DeleteFile(string path);
    }
}
