/*
 * Creates a new IFileSystemCacheCalc and takes no arguments.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    public interface IFileSystemCacheCalcFactory
    {
        IFileSystemCacheCalc Create();
    }
}
