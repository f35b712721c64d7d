/*
 * Bit flags for maintenance tasks; Default is 0, meaning no task, and the others combine by OR.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	[Flags]
	public enum JalderiaMaintenanceMode
	{
		Default					= 0 << 0,
		DeleteMarkedSessions	= 1 << 0,
		Retention				= 1 << 1,
		CheckIntegrity			= 1 << 2,
		MaxSessionRetention     = 1 << 3,
		/// <summary>
		/// The storage and integrity names alias existing bits and add no new tasks.
		/// </summary>
		StorageRetention = Retention,
		StorageIntegrityCheck = CheckIntegrity,
		IntegrityCheck = CheckIntegrity,
        DeleteOldBackup = 0x10,
    }
}
