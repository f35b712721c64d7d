/*
 * Represents an SMTP notification collector on the SDK side, holding the sender address, sender
 * name, authentication flag and SSL flag on top of the base collector. Each property is read and
 * written under Latch; each setter marks the object dirty and raises a change notification after
 * the lock. Update pushes these fields onto the server's collector object only when dirty. Refresh
 * and RefreshCollectorInternal pull them back, and Add builds a new server object from them for
 * the base class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base.Tracing;


namespace Jalderia.Sdk.Notifications
{
    public sealed class SmtpNotificationCollector : NotificationCollector
    {
        private string from;
        private string fromName;
        private bool authenticationRequired;
        private bool enableSsl;

        /// <summary>
        /// Host, Port and the sender are set directly. The from field bypasses its property, so
        /// construction does not mark From dirty or raise a notification, and FromName starts as
        /// null.
        /// </summary>
        public SmtpNotificationCollector(Infrastructure infrastructure, string name, string smtpHost, long port, string fromAddress) :
            base(infrastructure, NotificationCollectorType.Smtp, name)
        {
            Host = smtpHost;
            Port = port;
            from = fromAddress;
        }

        /// <summary>
        /// Builds from a server object, which must be the object-model SmtpNotificationCollector or
        /// the casts throw InvalidCastException.
        /// </summary>
        internal SmtpNotificationCollector(Infrastructure infrastructure, Jalderia.ObjectModel.Notifications.NotificationCollector collector) : base(infrastructure, collector)
        {
            authenticationRequired = ((ObjectModel.Notifications.SmtpNotificationCollector)collector).AuthenticationRequired;
            from = ((ObjectModel.Notifications.SmtpNotificationCollector)collector).From;
            fromName = ((ObjectModel.Notifications.SmtpNotificationCollector)collector).FromName;
            enableSsl = ((ObjectModel.Notifications.SmtpNotificationCollector)collector).EnableSsl;
        }

        public string From
        {
            get { lock (Latch) return from; }
            // NotifyPropertyChanged runs after the lock is released, so handlers set through this
            // path do not run while Latch is held.
            set { lock (Latch) { from = value; IsDirty = true; } NotifyPropertyChanged("From"); }
        }

        public string FromName
        {
            get { lock (Latch) return fromName; }
            set { lock (Latch) { fromName = value; IsDirty = true; } NotifyPropertyChanged("FromName"); }
        }

        public bool AuthenticationRequired
        {
            get { lock (Latch) return authenticationRequired; }
            set { lock (Latch) { authenticationRequired = value; IsDirty = true; } NotifyPropertyChanged("AuthenticationRequired"); }
        }

        public bool EnableSsl
        {
            get { lock (Latch) return enableSsl; }
            set { lock (Latch) { enableSsl = value; IsDirty = true; } NotifyPropertyChanged("EnableSsl"); }
        }

        public override bool Update()
        {
            var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

            // An unchanged object returns true without writing anything.
            if (!IsDirty)
            {
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "collector has not been written because the object is not changed, host:{0}, type:{1}", Host, CollectorType);
                return true;
            }

            // A dirty object whose CollectorId the server no longer knows cannot be written, so
            // this throws.
            if (c == null)
                throw new ApplicationException("Collector cannot be updated, because it isn't registered at infrastructure");

            ((ObjectModel.Notifications.SmtpNotificationCollector)c).AuthenticationRequired = AuthenticationRequired;
            ((ObjectModel.Notifications.SmtpNotificationCollector)c).EnableSsl = EnableSsl;
            ((ObjectModel.Notifications.SmtpNotificationCollector)c).From = From;
            ((ObjectModel.Notifications.SmtpNotificationCollector)c).FromName = FromName;

            // Base Update writes the server object after the four SMTP fields have been copied
            // onto it.
            return Update(c);
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // A default ModificationTime is taken to mean the object is disconnected, so there
                // is nothing to read back.
                if (ModificationTime == default(DateTime))
                    throw new InvalidOperationException(string.Format("Cannot read collector, object is disconnected, host:{0}, type:{1}",Host,CollectorType));

                var c = Infrastructure.NotificationCollectorManager.GetCollector(CollectorId);

                if (c == null)
                    throw new InvalidOperationException(string.Format("Cannot read collector from directory, object is not found, host:{0}, type:{1}",Host, CollectorType));

                // These setters take Latch again. C# locks are reentrant on the same thread, so
                // this nests, and each setter marks the object dirty and raises its notification
                // while the outer lock is still held.
                From = ((ObjectModel.Notifications.SmtpNotificationCollector)c).From;
                FromName = ((ObjectModel.Notifications.SmtpNotificationCollector)c).FromName;
                AuthenticationRequired = ((ObjectModel.Notifications.SmtpNotificationCollector)c).AuthenticationRequired;
                EnableSsl = ((ObjectModel.Notifications.SmtpNotificationCollector)c).EnableSsl;

                // The base Refresh then handles the shared collector fields.
                Refresh(c);
            }
        }

        protected override void RefreshCollectorInternal(ObjectModel.Notifications.NotificationCollector collector)
        {
            // Base fields are refreshed first, then the SMTP fields. The collector must be the
            // SMTP object-model type.
            base.RefreshCollectorInternal(collector);

            var c = (ObjectModel.Notifications.SmtpNotificationCollector)collector;
            AuthenticationRequired = c.AuthenticationRequired;
            EnableSsl = c.EnableSsl;
            From = c.From;
            FromName = c.FromName;
        }

        internal override void Add()
        {
            // Only the SMTP-specific fields are set on the new server object before it is passed
            // to the base Add.
            var c = new ObjectModel.Notifications.SmtpNotificationCollector()
                {
                    AuthenticationRequired = AuthenticationRequired,
                    EnableSsl = EnableSsl,
                    From = From,
                    FromName = FromName
                };
            Add(c);
        }
    }
}
