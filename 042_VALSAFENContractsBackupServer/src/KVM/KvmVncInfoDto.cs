/*
 * Extends the create-time VNC fields with host and web details; port is an int but web_port is a
 * string.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmVncInfoDto
	{
		public string password { get; set; }
		public bool web_access { get; set; }
		public string host { get; set; }
		public int port { get; set; }
		public string web_port { get; set; }
		public string web_url { get; set; }
	}
}
