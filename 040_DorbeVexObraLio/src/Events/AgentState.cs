using DorbeVex.Client.Library.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio.Events
{
    /// <summary>
    /// Event carrying the agent's run state.
    /// </summary>
    public class AgentState : Event<RunState>
    {
        public AgentState()
        {
        }
    }
}
