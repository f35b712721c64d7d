/*
 * Two serializable flags that choose whether the BIOS UUID and the instance UUID are restored.
 */
namespace Jalderia.Base.VMware
{
	[System.Serializable]
	public class EsxVmRestoreOriginalUuids
	{
		public bool RestoreBiosUUID;
		public bool RestoreInstanceUUID;
	}
}
