/*
 * Event-bus event carrying an error message string; the Exchange backup raises it.
 */
namespace DorbeVex.ObraLio.Events
{
    public class Error : VALSAFEN.Client.Core.Events.EventBus.Event<string> {}
}
