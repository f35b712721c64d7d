/*
 * Bus event whose payload is a VALSAFEN AgentState; it adds nothing to its base.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Events
{
    public class AgentState : Event<VALSAFEN.Client.Core.Events.AgentState>
    {
        public AgentState()
        {
        }
    }
}
