/*
 * Event-bus event type with no members, whose payload type argument is int.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    public class ProgressPercent : Event<int>
    {
    }
}
