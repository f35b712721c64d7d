/*
 * Represents a Windows event log notification collector, adding a log name, a source name and the
 * UseAdsCredential flag to the base collector. Property access goes through Latch, and each setter
 * marks the object dirty and notifies after the lock. Update copies these fields onto the server
 * object when dirty, Refresh and RefreshCollectorInternal copy them back, and Add builds a new
 * server object from them. SourceName maps to the server field Source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base.Tracing;

namespace Jalderia.Sdk.Notifications
{
    public sealed class WinLogNotificationCollector : NotificationCollector
    {
        private string logName;
        private string source;
        private bool useAdsCredential;

        /// <summary>
        /// The public constructor leaves LogName and SourceName null and UseAdsCredential false
        /// until they are set.
        /// </summary>
        public WinLogNotificationCollector(Infrastructure infrastructure, string name):
            base(infrastructure, NotificationCollectorType.WinLog, name)
        {
        }

        /// <summary>
        /// The server object must be the object-model WinLogNotificationCollector, or the casts
        /// throw.
        /// </summary>
        internal WinLogNotificationCollector(Infrastructure infrastructure, ObjectModel.Notifications.NotificationCollector collector) : base(infrastructure, collector)
        {
            logName = ((ObjectModel.Notifications.WinLogNotificationCollector)collector).LogName;
            source = ((ObjectModel.Notifications.WinLogNotificationCollector)collector).Source;
            useAdsCredential = ((ObjectModel.Notifications.WinLogNotificationCollector)collector).UseAdsCredential;
        }

        public string LogName
        {
            get { lock (Latch) return logName; }
            set { lock (Latch) { logName = value; IsDirty = true; } NotifyPropertyChanged("LogName"); }
        }

        public string SourceName
        {
            get { lock (Latch) return source; }
            // The change notification names SourceName, the SDK property, not the server field
            // Source.
            set { lock (Latch) { source = value; IsDirty = true; } NotifyPropertyChanged("SourceName"); }
        }

        public bool UseAdsCredential
        {
            get { lock (Latch) return useAdsCredential; }
            set { lock (Latch) { useAdsCredential = value; IsDirty = true; } NotifyPropertyChanged("UseAdsCredential"); }
        }

        public override bool Update()
        {
            var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

            // An unchanged object returns true without writing.
            if (!IsDirty)
            {
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "collector has not been written because the object is not changed, host:{0}, type:{1}", Host, CollectorType);
                return true;
            }

            // A dirty collector that is missing on the server throws instead of being recreated.
            if (c == null)
                throw new ApplicationException("Collector cannot be updated, because it isn't registered at infrastructure");

            ((ObjectModel.Notifications.WinLogNotificationCollector)c).LogName = LogName;
            ((ObjectModel.Notifications.WinLogNotificationCollector)c).Source = SourceName;
            ((ObjectModel.Notifications.WinLogNotificationCollector)c).UseAdsCredential = UseAdsCredential;

            return Update(c);
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // A default ModificationTime marks the object as disconnected.
                if (ModificationTime == default(DateTime))
                    throw new InvalidOperationException(string.Format("Cannot read collector, object is disconnected, host:{0}, type:{1}",Host, CollectorType));

                var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

                if (c == null)
                    throw new InvalidOperationException(string.Format("Cannot read collector from directory, object is not found, host:{0}, type:{1}",Host, CollectorType));

                // Each setter takes Latch again, which nests because C# locks are reentrant, and
                // marks the object dirty.
                LogName = ((ObjectModel.Notifications.WinLogNotificationCollector)c).LogName;
                SourceName = ((ObjectModel.Notifications.WinLogNotificationCollector)c).Source;
                UseAdsCredential = ((ObjectModel.Notifications.WinLogNotificationCollector)c).UseAdsCredential;

                Refresh(c);
            }
        }

        protected override void RefreshCollectorInternal(ObjectModel.Notifications.NotificationCollector collector)
        {
            // Base fields are refreshed first, then the event log fields.
            base.RefreshCollectorInternal(collector);
            var c = (ObjectModel.Notifications.WinLogNotificationCollector)collector;
            LogName = c.LogName;
            SourceName = c.Source;
            UseAdsCredential = c.UseAdsCredential;
        }

        internal override void Add()
        {
            // The new server object carries the three event log fields and is then handed to the
            // base Add.
            var c = new ObjectModel.Notifications.WinLogNotificationCollector()
                {
                    LogName = LogName,
                    Source = SourceName,
                    UseAdsCredential = UseAdsCredential
                };
            Add(c);
        }
    }
}
