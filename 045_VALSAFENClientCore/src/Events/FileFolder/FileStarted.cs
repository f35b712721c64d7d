/*
 * Bus event raised with a string, a long and a FileStatus.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileStarted : Event<string, long, FileStatus>
    {
    }
}
