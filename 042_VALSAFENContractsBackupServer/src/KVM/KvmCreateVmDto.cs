/*
 * Request body for creating a VM, made of nested CPU, VNC, OS, storage and disk DTOs. There are no
 * serialization attributes, so the snake_case member names are used as they stand.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmCreateVmDto
	{
		public string customer_id { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public long ram_bytes { get; set; }
		public KvmCpuInfoDto cpu { get; set; }
		public KvmCreateVmVncInfoDto vnc { get; set; }
		public KvmCreateVmOsInfoDto os { get; set; }
		public KvmStorageDto storage { get; set; }
		public KvmDiskInfoDto[] disks { get; set; }
	}
}
