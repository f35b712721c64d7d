/*
 * Event raised with a BackupType and two strings; it declares no members.
 */
using DorbeVex.Common.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Events {
	public class BackupStarted : Event<BackupType, string, string> { }
}
