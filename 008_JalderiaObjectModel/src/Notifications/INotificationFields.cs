/*
 * Lists notification fields; the call requires the AgentMain role.
 */
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Notifications
{
    [RemotingShareInterface]
    public interface INotificationFields
    {
        [AllowedRole(Permission.AgentMain)]
        IEnumerable<NotificationField> EnumFields();
    }
}
