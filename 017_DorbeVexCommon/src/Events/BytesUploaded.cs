/*
 * Event carrying one long value; it declares nothing beyond its base.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events {
	public class BytesUploaded : Event<long> { }
}
