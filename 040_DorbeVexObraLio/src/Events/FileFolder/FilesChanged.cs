/*
 * Event-bus event type named FilesChanged whose payload is a long array.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FilesChanged : VALSAFEN.Client.Core.Events.EventBus.Event<long[]> {}
}
