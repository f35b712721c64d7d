/*
 * Identifies a storage by a single Guid key.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaGdiStorageProperties
	{
		public Guid	storageKey;
	}
}
