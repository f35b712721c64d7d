/*
 * Lists the direct and overlay values; KvmDiskInfoDto.access_mode holds them as a string.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public enum KvmDiskAccessModeDto
	{
		direct,
		overlay
	}
}
