/*
 * Declares an event-bus event type with two long values, so mixing up their order still compiles.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileProtectedLocally : Event<long, long> { }
}
