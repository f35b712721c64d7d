/*
 * Event carrying a string, a long and a FileStatus value.
 */
using DorbeVex.Common.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Events.FileFolder {
	public class FileStarted : Event<string, long, FileStatus> { }
}
