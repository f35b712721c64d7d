/*
 * Key naming one device; GetActiveDevicesRequest sends a list of these.
 */
namespace VALSAFEN.Contracts.RemoteControl.DTO
{
	public class DeviceKey
	{
		public int EntityId { get; set; }
		public string BackupUserName { get; set; }
		public string InstallationId { get; set; }
	}
}
