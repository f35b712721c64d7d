/*
 * Event carrying a string and a long; it declares no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.FileFolder {
	public class FileProcessed : Event<string, long> { }
}
