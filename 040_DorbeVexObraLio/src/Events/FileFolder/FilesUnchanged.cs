/*
 * Event-bus event type named FilesUnchanged whose payload is a long array.
 */
namespace DorbeVex.ObraLio.Events.FileFolder
{
    public class FilesUnchanged : VALSAFEN.Client.Core.Events.EventBus.Event<long[]> {}
}
