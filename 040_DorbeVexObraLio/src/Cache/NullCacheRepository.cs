/*
 * Implements ICacheRepository without storage. Nothing is cached or removed, lookups always miss
 * with empty outputs, and confirming always reports success, so callers can run without a file
 * cache.
 */
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.EventBus;
using DorbeVex.ObraLio.Transfer;

namespace DorbeVex.ObraLio.Cache
{
	public class NullCacheRepository : ICacheRepository
	{
		public bool ConfirmCache(CloudFile cloudFile)
		{
			return true;
		}

		public void CreateCache(IStop stop, BackupsetFile baseline, IEventBus eventBus)
		{
			// ignored            
		}

		public void Remove(string originalFilepath)
		{
			// ignored   
		}

		public bool TryLoadCachedPath(string baselinePath, out string cachedPath, out string cloudPk)
		{
			cachedPath = string.Empty;
			cloudPk = string.Empty;
			return false;
		}

		public void Cleanup()
		{
			// ignored   
		}
	}
}
