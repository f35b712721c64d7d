/*
 * Represents a syslog notification collector that has no fields of its own beyond the base
 * collector. Update writes only when the object is dirty and the server still has the collector.
 * Refresh reads back only when the object is connected and found on the server. Add passes a bare
 * server object to the base class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base.Tracing;


namespace Jalderia.Sdk.Notifications
{
    public sealed class SysLogNotificationCollector : NotificationCollector
    {
        public SysLogNotificationCollector(Infrastructure infrastructure, string name) :
            base(infrastructure, NotificationCollectorType.SysLog, name)
        {
        }

        internal SysLogNotificationCollector(Infrastructure infrastructure, ObjectModel.Notifications.NotificationCollector collector) : base(infrastructure, collector)
        {
        }

        public override bool Update()
        {
            var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

            // An unchanged object returns true without writing, while a dirty one must still exist
            // on the server.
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
                // A default ModificationTime marks the object as disconnected, so Refresh throws
                // instead of querying the server.
                if (ModificationTime == default(DateTime))
                    throw new InvalidOperationException(string.Format("Cannot read collector, object is disconnected, host:{0}, type:{1}", Host, CollectorType));

                var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

                if (c == null)
                    throw new InvalidOperationException(string.Format("Cannot read collector from directory, object is not found, host:{0}, type:{1}", Host, CollectorType));


                Refresh(c);
            }
        }

        internal override void Add()
        {
            // The new server object carries no syslog-specific settings.
            var c = new ObjectModel.Notifications.SysLogNotificationCollector();
            Add(c);
        }
    }
}
