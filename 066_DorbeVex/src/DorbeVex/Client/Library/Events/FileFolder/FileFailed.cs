/*
 * Declares an event-bus event type whose payload is one FileArgs value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileFailed : Event<FileArgs> { }
}
