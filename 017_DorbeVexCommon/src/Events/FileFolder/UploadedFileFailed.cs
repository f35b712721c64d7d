/*
 * Event carrying a single long value; it declares no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.FileFolder {
	public class UploadedFileFailed : Event<long> { }
}
