/*
 * Stands in for a notification stream of an unrecognised type, keeping only the Error reported for
 * it. Its property update and refresh hooks throw NotSupportedException, so any base path that
 * calls them fails for this type. RefreshStreamInternal still copies Error after the base fields.
 */
using System;
using Jalderia.Base;
using Jalderia.ObjectModel.Notifications;

namespace Jalderia.Sdk.Notifications
{
    public sealed class UnknownNotificationStream:NotificationStream
    {
        private Exception error;

        /// <summary>
        /// Internal only; CreateStream passes in the component read from the server object.
        /// </summary>
        internal UnknownNotificationStream(Infrastructure infrastructure, ComponentId component):base(infrastructure, component)
        {
        }

        public Exception Error
        {
            get { lock (Latch) return error; }
            internal set { lock (Latch) { error = value; IsDirty = true; } NotifyPropertyChanged("Error"); }
        }

        protected override void OnUpdateStreamProperties(ObjectModel.Notifications.NotificationStream stream)
        {
            throw new NotSupportedException("Unknown notification stream cannot be updated");
        }

        protected override void OnRefreshStreamProperties(ObjectModel.Notifications.NotificationStream stream)
        {
            throw new NotSupportedException("Unknown notification stream cannot be refreshed");
        }

        protected override void RefreshStreamInternal(ObjectModel.Notifications.NotificationStream stream)
        {
            base.RefreshStreamInternal(stream);

            Error = ((ObjectModel.Notifications.UnknownNotificationStream)stream).Error;
        }
    }
}
