using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.SDK;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// Represents some object within the ObraLio, which exposes its context so that it can be
    /// made available to others.
    /// </summary>
    public interface ICrossHostContext
    {
        /// <summary>
        /// Exposes the agent's event bus and SDK callback manager so other hosts can share them.
        /// </summary>
        IEventBus AgentEventBus { get; }
        CallbackManager SdkCallbackManager { get; }
    }
}
