/*
 * Bus event raised with a string and a long to its subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileProcessed : Event<string, long>
    {
    }
}
