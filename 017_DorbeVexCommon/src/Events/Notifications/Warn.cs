/*
 * Notification event carrying one string and declaring no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.Notifications {
	public class Warn : Event<string> { }
}
