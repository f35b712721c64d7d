/*
 * Storage location and credentials. format and rw_mode are strings whose allowed values are listed
 * by KvmStorageFormatDto and KvmStorageRwModeDto.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmStorageDto
	{
		public string host { get; set; }
		public string dir { get; set; }
		public string format { get; set; }
		public string domain { get; set; }
		public string username { get; set; }
		public string password { get; set; }
		public string rw_mode { get; set; }
	}
}
