/*
 * Event-bus event type named FilesNew whose payload is a long array.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FilesNew : VALSAFEN.Client.Core.Events.EventBus.Event<long[]> {}
}
