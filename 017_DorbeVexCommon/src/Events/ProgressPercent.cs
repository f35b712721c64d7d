/*
 * Event carrying one int argument and declaring nothing beyond its base.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events {
	public class ProgressPercent : Event<int> { }
}
