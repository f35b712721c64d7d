/*
 * Callback contract that reports a session in a storage catalog as corrupted or as completed.
 */
#region using

using System;
using Jalderia.Common;

#endregion

namespace Jalderia.ObjectModel.StorageServices
{
	public interface IStorageSessionCallback
	{
		void SessionCorrupted( JalderiaStorageInfo storageInfo, Guid catalogId, JalderiaDataSessionInfo session );
		void SessionCompleted( JalderiaStorageInfo storageInfo, Guid catalogId, JalderiaDataSessionInfo session );
	}
}
