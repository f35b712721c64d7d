/*
 * Declares a named event type on Event<long>; it adds no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events
{
    public class BytesToProcess : Event<long>
    {
    }
}
