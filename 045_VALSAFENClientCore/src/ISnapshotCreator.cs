/*
 * Creates a snapshot of a source path in a folder and returns a string.
 */
namespace VALSAFEN.Client.Core
{
    public interface ISnapshotCreator
    {
        string CreateSnapshot(string srcFullPath, string snapshotFolder);
    }
}
