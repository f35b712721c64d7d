/*
 * Describes an existing VM: its identity, resources, state, VNC access and network entries.
 */
namespace VALSAFEN.Contracts.BackupServer.Kvm
{
	public class KvmVmInfoDto
	{
		public System.Guid uuid { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public KvmCpuInfoDto cpu { get; set; }
		public ulong ram_bytes { get; set; }
		/// <summary>
		/// NoState is 0, so an unset or missing state reads as NoState.
		/// </summary>
		public KvmVmInternalState state { get; set; }
		public KvmVncInfoDto vnc { get; set; }
		public KvmNetworkInfoDto[] networks { get; set; }
	}
}
