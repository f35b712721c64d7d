/*
 * One network entry of KvmVmInfoDto, holding its public IP and MAC as strings.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmNetworkInfoDto
	{
		public string public_ip { get; set; }
		public string mac { get; set; }

	}
}
