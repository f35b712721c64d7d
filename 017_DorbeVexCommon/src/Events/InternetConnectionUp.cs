/*
 * Argument-free event built on EventOne; subscribers pass a parameterless Action.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events {
	public class InternetConnectionUp : EventOne {
	}
}
