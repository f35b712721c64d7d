using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.SDK;

namespace DorbeVex.ObraLio.Service
{
    /// <summary>
    /// The agent event bus and the SDK callback manager that AgentService builds once and hands to
    /// both hosts.
    /// </summary>
    public class CrossHostContext : ICrossHostContext
    {
        public CrossHostContext(IEventBus agentEventBus, CallbackManager sdkCallbackManager)
        {
            AgentEventBus = agentEventBus;
            SdkCallbackManager = sdkCallbackManager;
        }

        public IEventBus AgentEventBus { get; }

        public CallbackManager SdkCallbackManager { get; }
    }
}
