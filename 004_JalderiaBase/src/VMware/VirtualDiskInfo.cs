/*
 * Serializable record of one virtual disk: its backing file, its capacity in both KB and bytes,
 * its mode and backing type, its controller placement, its identifiers and its change id. All
 * fields are public and filled independently, so nothing keeps the two capacity values consistent.
 */
using System.Security.Principal;
using System;

namespace Jalderia.Base.VMware
{
	[Serializable]
	public class VirtualDiskInfo
	{
		public string backingFileName;
		public long backingFileCapacityInKB;
		public long backingFileCapacityInBytes;
		public string label;
		public string mode;
		public EsxDiskBackingType backingType;
		public string baseDiskFileName; // valid if backingType = snapshot
		public string uuid;
		public bool thinProvisioned;
		public bool eagerlyScrub;
		public EsxDiskControllerType controllerType;
		public int controllerBusNumber;
		public int diskUnitNumber;
		public string changeId;
		public int deviceKey;
		public int diskNumber;
		public string compatibilityMode; // see: http://www.vmware.com/support/developer/vddk/reference/VixDiskLibCompatibilityMode_enum.html
		public string busLabel;
	}
}
