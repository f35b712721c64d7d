/*
 * Declares an event-bus event type with two long values, so swapping them still compiles.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FilesUnchanged : Event<long, long> { }
}
