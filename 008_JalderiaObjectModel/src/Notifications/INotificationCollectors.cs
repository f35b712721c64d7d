/*
 * Declares storage of notification collectors, with an event raised when a collector changes. Add,
 * update, delete and test require AgentAdmin, while the event, get and enumerate require
 * AgentMain. Add and Update take the collector by ref, with the type parameter bound to
 * NotificationCollector, so the implementation can replace the caller's variable.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Notifications
{
    [RemotingShareInterface]
    public interface INotificationCollectors
    {
        [AllowedRole(Permission.AgentMain)]
        event EventHandler<ChangedEventArgs<NotificationCollector>> CollectorChanged;

        [AllowedRole(Permission.AgentAdmin)]
        void AddCollector<TCollector>(ref TCollector collector) where TCollector : NotificationCollector;

        [AllowedRole(Permission.AgentAdmin)]
        bool UpdateCollector<TCollector>(ref TCollector collector) where TCollector : NotificationCollector;

        [AllowedRole(Permission.AgentAdmin)]
        bool DeleteCollector(Guid collectorId);

        [AllowedRole(Permission.AgentMain)]
        NotificationCollector GetCollector(Guid collectorId);

        [AllowedRole(Permission.AgentMain)]
        IEnumerable<NotificationCollector> EnumCollectors();

        [AllowedRole(Permission.AgentAdmin)]
        void TestCollectorSendingMessage(NotificationCollector collector, NotificationStreamCollector streamCollector);
    }
}
