using VALSAFEN.Client.Core.Agent;

namespace DorbeVex.ObraLio.Service
{
    /// <summary>
    /// A WCF host of the service (ObraLioHost for IAgent, SdkHost for the SDK) that AgentService
    /// opens with the context the hosts share and closes on stop.
    /// </summary>
    public interface IServiceHost
    {
        void OpenHost(ICrossHostContext crossHostContext);

        void CloseHost();
    }
}
