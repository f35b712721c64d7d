/*
 * Hands out a brand-new AgentServiceClient on each call; no instance is cached or reused.
 */
namespace DorbeVex.Client.Library
{
    public class AgentServiceClientFactory : IAgentServiceClientFactory
    {
        public AgentServiceClientFactory()
        {
        }

        public IAgentServiceClient CreateAgentServiceClient()
        {
            return new AgentServiceClient();
        }
    }
}
