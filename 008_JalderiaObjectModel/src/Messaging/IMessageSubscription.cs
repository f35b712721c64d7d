/*
 * Subscription handle with an id, settable properties and a culture, which is closed through Close
 * and is also disposable. Every declared accessor and Close require AgentMain.
 */
using System;
using System.Globalization;

using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Messaging
{
    public interface IMessageSubscription : IDisposable
    {
        Guid Id
        {
            [AllowedRole(Permission.AgentMain)]
            get;
        }

        MessageSubscriptionProperties Properties
        {
            [AllowedRole(Permission.AgentMain)]
            get;
            [AllowedRole(Permission.AgentMain)]
            set;
        }

        CultureInfo Culture
        {
            [AllowedRole(Permission.AgentMain)]
            get;
        }

        [AllowedRole(Permission.AgentMain)]
        void Close();
    }
}
