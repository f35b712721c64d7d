/*
 * Byte-backed enum naming the unit of a storage free space limit.
 */
using System;

namespace Jalderia.ObjectModel.StorageAttendant
{
	[Serializable]
	public enum StorageFreeSpaceLimitMode : byte
	{
		Percent,
		MB,
		GB
	}
}
