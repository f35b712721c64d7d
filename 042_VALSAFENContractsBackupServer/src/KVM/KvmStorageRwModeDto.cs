/*
 * Lists ro and rw, the values KvmStorageDto.rw_mode carries as strings.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public enum KvmStorageRwModeDto
	{
		ro,
		rw
	}
}
