/*
 * Declares a named event type on Event<string, long>; it adds no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events
{
    public class DatabaseUploadStarted : Event<string, long>
    {
    }
}
