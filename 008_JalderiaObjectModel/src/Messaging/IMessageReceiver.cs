/*
 * Receives a batch of messages for a subscription id and returns a bool result.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Messaging
{
    public interface IMessageReceiver
    {
        [AllowedRole(Permission.AgentMain)]
        bool ReceiveMessages(Guid subscriptionId, IEnumerable<Message> messages);
    }
}
