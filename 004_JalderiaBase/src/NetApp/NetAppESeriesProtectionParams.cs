/*
 * Serializable set of public fields naming a web proxy endpoint, a system, a snapshot group, a
 * volume, a host group, a host and a vSphere server.
 */
using System;
namespace Jalderia.Base.NetApp
{
	[Serializable]
	public class NetAppESeriesProtectionParams
	{
		public string WebProxyServer;

		public UInt32 WebProxyServerPort;

		public string SystemID;

		public string SnapshotGroupName;

		public string VolumeName;

		public string HostGroupName;

		public string HostName;

		public string vSphereServer;
	}
}
