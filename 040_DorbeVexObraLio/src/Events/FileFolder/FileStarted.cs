/*
 * Event-bus event carrying a FileParam with a file's path and size.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FileStarted : VALSAFEN.Client.Core.Events.EventBus.Event<Structs.FileParam> {}
}
