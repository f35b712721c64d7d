/*
 * Implicit values run from NoState 0 to Crashed 6; reordering the members changes them.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public enum KvmVmInternalState
	{
		NoState,
		Running,
		Blocked,
		Paused,
		Stopping,
		Stopped,
		Crashed
	}
}
