/*
 * Bus event whose subscribers receive an AgentState value when raised.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class AgentStateChanged : Event<AgentState>
    {
    }
}
