/*
 * Result types for storage tasks, each adding its payload to TaskResult. The free-space result
 * extends StorageTaskResult, so it carries both the storage and the free space.
 * StorageCatalogResult exposes ErrorCode as a public field, while StorageSessionResult uses a
 * property.
 */
using System;
using Jalderia.Base.Storage;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
	[Serializable]
	public class StorageCatalogOperationResult : TaskResult
	{
		public JalderiaDataCatalogInfo CatalogInfo { get; set; }
		public StorageOperation Operation { get; set; }
		public long DeletedSessionCount { get; set; }
		public long ReclaimedSpace { get; set; }
	}

	[Serializable]
	public class StorageCatalogResult : TaskResult
	{
		public JalderiaDataCatalogInfo CatalogInfo { get; set; }
		public StorageOperation Operation { get; set; }
		public CheckCode ErrorCode;
	}

	[Serializable]
	public class StorageTaskResult : TaskResult
	{
		public JalderiaStorageInfo Storage { get; set; }
	}

	[Serializable]
	public class StorageCheckFreeSpaceTaskResult : StorageTaskResult
	{
		public long FreeSpace { get; set; }
	}

	[Serializable]
	public class StorageSessionResult : TaskResult
	{
		public JalderiaDataSessionInfo SessionInfo { get; set; }
		public CheckCode ErrorCode { get; set; }
	}
}
