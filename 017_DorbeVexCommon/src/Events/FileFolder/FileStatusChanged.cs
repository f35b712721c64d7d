/*
 * Event carrying a string and a FileStatus; it adds no members.
 */
using DorbeVex.Common.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Events.FileFolder {
	public class FileStatusChanged : Event<string, FileStatus> { }
}
