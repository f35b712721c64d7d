/*
 * VNC password and web-access flag for a new VM; KvmVncInfoDto adds host and port details.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmCreateVmVncInfoDto
	{
		public string password { get; set; }
		public bool web_access { get; set; }
	}
}
