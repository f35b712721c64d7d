/*
 * Event carrying an informational message string, such as backup progress lines.
 */
namespace DorbeVex.ObraLio.Events
{
    public class Info : VALSAFEN.Client.Core.Events.EventBus.Event<string> {}
}
