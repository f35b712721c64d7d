/*
 * Default factory that returns a new AgentServiceClient on every call.
 */
namespace VALSAFEN.Client.Core.Agent
{
    public class AgentServiceClientFactory : IAgentServiceClientFactory
    {
        public IAgentServiceClient CreateAgentServiceClient()
        {
            return new AgentServiceClient();
        }
    }
}
