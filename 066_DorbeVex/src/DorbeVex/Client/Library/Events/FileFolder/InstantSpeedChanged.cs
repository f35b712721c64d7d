/*
 * Event-bus event type with no members, whose payload type argument is long.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class InstantSpeedChanged : Event<long>
    {
    }
}
