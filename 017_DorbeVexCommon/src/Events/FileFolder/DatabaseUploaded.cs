/*
 * Event carrying a string and two long values; it declares no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.FileFolder {
	public class DatabaseUploaded : Event<string, long, long> { }
}
