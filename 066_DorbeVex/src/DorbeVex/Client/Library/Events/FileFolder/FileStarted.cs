using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// FileStatus comes from DorbeVex.ObraLio.Contracts, shared outside this bus.
    /// </summary>
    public class FileStarted : Event<string, long, FileStatus> { }
}
