/*
 * Serializable base settings for notifications: the notification type, a description, mail
 * recipients and subject, and a disabled flag.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable]
    public class NotificationParameters
    {
        public JalderiaNotificationType NotificationType { get; set; }
        public string Description { get; set; }
        public string MailRecepients { get; set; }
        public string MailSubject { get; set; }
        public bool IsDisabled { get; set; }
    }
}
