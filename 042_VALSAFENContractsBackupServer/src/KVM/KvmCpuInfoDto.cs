/*
 * Holds the CPU count and model used by the create and info DTOs.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmCpuInfoDto
	{
		public int count { get; set; }
		public string model { get; set; }
	}
}
