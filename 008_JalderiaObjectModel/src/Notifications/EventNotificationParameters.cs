/*
 * Adds an event filter table and an attachment flag to the shared notification settings.
 */
using System;
using System.Collections;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable]
    public class EventNotificationParameters : NotificationParameters
    {
        public Hashtable EventFilter { get; set; }
        public bool Attachment { get; set; }
    }
}
