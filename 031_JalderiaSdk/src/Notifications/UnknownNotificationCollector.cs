/*
 * Stands in for a notification collector whose type is not recognised, carrying the Error reported
 * for it. Instances can only be created inside the assembly, and Error can only be set there.
 * Update, Refresh and Add use the same dirty, connected and found checks as the other collectors,
 * and Error is copied from the server object on refresh.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base;
using System.Collections;
using Jalderia.Base.Tracing;

namespace Jalderia.Sdk.Notifications
{
    public sealed class UnknownNotificationCollector : NotificationCollector
    {
        private Exception error;

        internal UnknownNotificationCollector(Infrastructure infrastructure, string name)
            : base(infrastructure, NotificationCollectorType.Unknown, name)
        {
        }

        /// <summary>
        /// The server object must be the object-model UnknownNotificationCollector, or the cast
        /// throws.
        /// </summary>
        internal UnknownNotificationCollector(Infrastructure infrastructure, ObjectModel.Notifications.NotificationCollector collector)
            : base(infrastructure, collector)
        {
            error = ((ObjectModel.Notifications.UnknownNotificationCollector)collector).Error;
        }

        public Exception Error
        {
            get { lock (Latch) return error; }
            // The setter is internal; it marks the object dirty and notifies after releasing
            // Latch.
            internal set { lock (Latch) { error = value; IsDirty = true; } NotifyPropertyChanged("Error"); }
        }

        public override bool Update()
        {
            var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

            // Update does not copy Error onto the server object; it writes only what base
            // Update(c) writes, and it returns true without writing when nothing changed.
            if (!IsDirty)
            {
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "collector has not been written because the object is not changed, host:{0}, type:{1}", Host, CollectorType);
                return true;
            }

            if (c == null)
                throw new ApplicationException("Collector cannot be updated, because it isn't registered at infrastructure");

            return Update(c);
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // This is the same disconnected guard as the other collectors: a default
                // ModificationTime means nothing can be read back.
                if (ModificationTime == default(DateTime))
                    throw new InvalidOperationException(string.Format("Cannot read collector, object is disconnected, host:{0}, type:{1}",Host, CollectorType));

                var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

                if (c == null)
                    throw new InvalidOperationException(string.Format("Cannot read collector from directory, object is not found, host:{0}, type:{1}",Host, CollectorType));

                // Setting Error here marks the object dirty before the base Refresh runs.
                Error = ((ObjectModel.Notifications.UnknownNotificationCollector)c).Error;

                Refresh(c);
            }
        }

        protected override void RefreshCollectorInternal(ObjectModel.Notifications.NotificationCollector collector)
        {
            base.RefreshCollectorInternal(collector);
            Error = ((ObjectModel.Notifications.UnknownNotificationCollector)collector).Error;
        }

        internal override void Add()
        {
            // The new server object gets the collector type, a null typed as Hashtable, and the
            // current Error.
            var c = new ObjectModel.Notifications.UnknownNotificationCollector(CollectorType, null as Hashtable, Error);
            Add(c);
        }
    }
}
