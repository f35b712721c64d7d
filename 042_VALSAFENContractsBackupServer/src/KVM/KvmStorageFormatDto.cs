/*
 * Lists cifs and nfs, the values KvmStorageDto.format carries as text.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public enum KvmStorageFormatDto
	{
		cifs,
		nfs
	}
}
