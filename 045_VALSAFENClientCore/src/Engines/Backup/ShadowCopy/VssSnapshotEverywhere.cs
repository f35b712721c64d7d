/*
 * Same snapshot, but VSS use is checked against service state, configuration and backup type
 * instead of being forced.
 */
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
	public class VssSnapshotEverywhere: VssSnapshot
	{
		public VssSnapshotEverywhere(IBackupSession backupSession) : base(backupSession, false)
		{
		}
	}
}
