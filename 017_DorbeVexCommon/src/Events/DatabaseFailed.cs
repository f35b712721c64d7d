/*
 * Declares a named event type on Event<string, string>; it adds no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events
{
    public class DatabaseFailed : Event<string, string>
    {
    }
}
