/*
 * Declares an event-bus event type pairing a string with a FileStatus from the contracts
 * namespace.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileStatusChanged : Event<string, FileStatus> { }
}
