/*
 * Declares an event-bus event type whose payload is a string followed by a long.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileProcessed : Event<string, long> { }
}
