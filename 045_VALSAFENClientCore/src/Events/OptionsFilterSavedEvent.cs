/*
 * Bus event whose payload type is its own class, OptionsFilterSavedEvent.
 */
using VALSAFEN.Client.Core.Events.EventBus;
namespace VALSAFEN.Client.Core.Events
{
    public class OptionsFilterSavedEvent: Event<OptionsFilterSavedEvent>
    {
    }
}
