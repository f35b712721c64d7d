/*
 * Declares a named event type on Event<AgentState>; it adds no members.
 */
using DorbeVex.Common.EventBus;

namespace DorbeVex.Common.Events
{
    public class AgentStateChanged : Event<AgentState>
    {
    }
}
