/*
 * Adds free-form subject and recipients text to a stream's link to a collector, which must be an
 * SMTP collector at construction.
 */
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base;

namespace Jalderia.Sdk.Notifications
{
    public class SmtpNotificationStreamCollector : NotificationStreamCollector
    {
        public SmtpNotificationStreamCollector(SmtpNotificationCollector collector):base(collector)
        {
        }

        public string Subject { get; set; }

        public string Recipients { get; set; }
    }
}
