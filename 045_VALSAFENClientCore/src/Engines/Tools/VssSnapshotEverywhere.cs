/*
 * A snapshot variant that leaves VSS use to the base class's service and configuration checks.
 */
namespace VALSAFEN.Client.Core.Engines.Tools
{
	using VALSAFEN.Client.Core.Engines.Backup;

	public class VssSnapshotEverywhere : VssSnapshot
	{
		public VssSnapshotEverywhere(IBackupSession backupSession) : base(backupSession, forceVss: false)
		{
		}
	}
}
