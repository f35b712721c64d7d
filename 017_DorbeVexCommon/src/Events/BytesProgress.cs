/*
 * Event carrying a string and a long; it adds nothing to its base.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events {
	public class BytesProgress : Event<string, long> { }
}
