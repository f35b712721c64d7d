/*
 * Event carrying a warning message string, such as "Uploading failed.".
 */
namespace DorbeVex.ObraLio.Events
{
    public class Warn : VALSAFEN.Client.Core.Events.EventBus.Event<string> {}
}
