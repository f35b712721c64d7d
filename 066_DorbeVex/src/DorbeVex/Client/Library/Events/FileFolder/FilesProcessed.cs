/*
 * Declares an event-bus event type whose payload is a sequence of strings and a long.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FilesProcessed : Event<IEnumerable<string>, long> { }
}
