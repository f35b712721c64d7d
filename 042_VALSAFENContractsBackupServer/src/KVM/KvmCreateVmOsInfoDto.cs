/*
 * Holds the efi and x64 flags that KvmCreateVmDto.os carries.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmCreateVmOsInfoDto
	{
		public bool efi { get; set; }
		public bool x64 { get; set; }
	}
}
