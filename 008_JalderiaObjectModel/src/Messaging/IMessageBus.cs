/*
 * Creates a message subscription for a receiver with the given properties; the call requires the
 * AgentMain role.
 */
using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Messaging
{
    [RemotingShareInterface]
    public interface IMessageBus
    {
        [AllowedRole(Permission.AgentMain)]
        IMessageSubscription CreateSubscription(IMessageReceiver receiver, MessageSubscriptionProperties properties);
    }
}
