/*
 * Declares an event-bus event type with a string and two longs; swapping the longs would still
 * compile.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class DatabaseUploaded : Event<string, long, long> { }
}
