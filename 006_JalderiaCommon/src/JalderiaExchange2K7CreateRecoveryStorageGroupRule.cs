/*
 * Holds the system and log folder paths for creating a recovery storage group.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaExchange2K7CreateRecoveryStorageGroupRule
	{
		public string systemFolderPath;
		public string logFolderPath;
	}
}
