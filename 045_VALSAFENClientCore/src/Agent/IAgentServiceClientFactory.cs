/*
 * Factory that creates IAgentServiceClient instances.
 */
namespace VALSAFEN.Client.Core.Agent
{
    public interface IAgentServiceClientFactory
    {
        IAgentServiceClient CreateAgentServiceClient();
    }
}
