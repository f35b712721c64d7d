/*
 * Declares notification stream storage in the same shape as INotificationCollectors: a change
 * event, add, update and delete under AgentAdmin, and get and enumerate under AgentMain. Add and
 * Update take the stream by ref, so the implementation can hand back a changed instance in the
 * caller's variable.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Notifications
{
    [RemotingShareInterface]
    public interface INotificationStreams
    {
        [AllowedRole(Permission.AgentMain)]
        event EventHandler<ChangedEventArgs<NotificationStream>> StreamChanged;

        [AllowedRole(Permission.AgentAdmin)]
        void AddStream<TStream>(ref TStream stream) where TStream : NotificationStream;

        [AllowedRole(Permission.AgentAdmin)]
        bool UpdateStream<TStream>(ref TStream stream) where TStream : NotificationStream;

        [AllowedRole(Permission.AgentAdmin)]
        bool DeleteStream(Guid streamId);

        [AllowedRole(Permission.AgentMain)]
        NotificationStream GetStream(Guid streamId);

        [AllowedRole(Permission.AgentMain)]
        IEnumerable<NotificationStream> EnumStreams();
    }
}
