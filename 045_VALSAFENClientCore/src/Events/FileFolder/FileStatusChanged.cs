/*
 * Bus event raised with a string and a FileStatus value.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileStatusChanged : Event<string, FileStatus>
    {
    }
}
