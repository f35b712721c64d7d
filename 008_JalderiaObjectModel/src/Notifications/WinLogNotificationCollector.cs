using System;
using Jalderia.Base;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Represents a notification collector
    /// </summary>
    [Serializable]
    public class WinLogNotificationCollector : NotificationCollector
    {
        /// <summary>
        /// Gets or sets a name of the log journal
        /// </summary>
        [PropertySetMember]
        public string LogName;
        /// <summary>
        /// Gets or sets a source name to be written into register
        /// </summary>
        [PropertySetMember]
        public string Source;
        /// <summary>
        /// Gets or sets a flag that defines whether it is necessary to use active directory credentials or not
        /// </summary>
        [PropertySetMember]
        public bool UseAdsCredential;

        /// <summary>
        /// Gets a type of the notification collector
        /// </summary>
        public override NotificationCollectorType CollectorType
        {
            get
            {
                // The type is fixed by the class. LogName, Source and the credential flag are set
                // through the fields marked above.
                return NotificationCollectorType.WinLog;
            }
        }
    }
}
