/*
 * Event raised with each uploaded file's size when a database upload fails.
 */
namespace DorbeVex.ObraLio.Events.Exch
{
    public class UploadedFileFailed : VALSAFEN.Client.Core.Events.EventBus.Event<long> {}
}
