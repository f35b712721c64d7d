/*
 * Event-bus event carrying a FileStat, a path with its status.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FileStatus : VALSAFEN.Client.Core.Events.EventBus.Event<Structs.FileStat> {}
}
