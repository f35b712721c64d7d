/*
 * Event that reuses FileFailedArgs as its payload and declares nothing else.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events.FileFolder {
	public class ProtectFileFailed : Event<FileFailedArgs> { }
}
