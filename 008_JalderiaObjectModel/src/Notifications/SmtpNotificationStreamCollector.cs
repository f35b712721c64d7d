using System;
using Jalderia.Base;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Represents a notification stream handler attached to a notification stream
    /// </summary>
    [Serializable]
    public class SmtpNotificationStreamCollector : NotificationStreamCollector
    {
        /// <summary>
        /// Gets or sets a notification subject
        /// </summary>
        [PropertySetMember]
        public string Subject;
        /// <summary>
        /// Gets or sets a list of target notification recipients
        /// </summary>
        [PropertySetMember]
        public string Recipients;
    }
}
