/*
 * Describes a notification collector that always reports the File collector type. It keeps its
 * file path in the inherited Host member, so reading or writing Pathname reads or writes Host.
 * Delay carries a PropertySetMember attribute with the name "Delay".
 */
using System;
using Jalderia.Base;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable]
    public class FileNotificationCollector : NotificationCollector
    {
        /// <summary>
        /// Collection delay in miliseconds.
        /// </summary>
        [PropertySetMember("Delay")]
        public int Delay;

        public override NotificationCollectorType CollectorType
        {
            get { return NotificationCollectorType.File; }
        }

        /// <summary>
        /// Notification file path.
        /// </summary>
        public string Pathname
        {
            get { return Host; }
            set { Host = value; }
        }
    }
}
