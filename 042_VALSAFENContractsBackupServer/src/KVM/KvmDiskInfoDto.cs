/*
 * Describes one disk by path, storage location and access mode, with the mode as a plain string.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmDiskInfoDto
	{
		public string path { get; set; }
		public KvmStorageDto storage { get; set; }
		public string access_mode { get; set; }
	}
}
