/*
 * Supplies FileSystemCacheCalcCore instances through the calculator factory interface.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
	public class FileSystemCacheCalcFactoryCore : IFileSystemCacheCalcFactory
	{
		public IFileSystemCacheCalc Create()
		{
			return new FileSystemCacheCalcCore();
		}
	}
}
