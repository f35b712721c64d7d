using System;
using System.Collections;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Describes a collector of event notifications
    /// </summary>
    [Serializable]
    public abstract class NotificationCollector
    {
        /// <summary>
        /// Gets or sets an identifier of the notification collector that is associated with the handler
        /// </summary>
        public Guid CollectorId { get; set; }
        /// <summary>
        /// Gets or sets a name of the notification collector that is associated with the handler
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets a description of the notification collector
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets a time when the notification handler was launched
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Gets or sets a time of the latest modification
        /// </summary>
        public DateTime ModificationTime { get; set; }
        /// <summary>
        /// Gets or sets a host of the notification collector
        /// </summary>
        public string Host { get; set; }
        /// <summary>
        /// Gets or sets a port
        /// </summary>
        public Int64 Port { get; set; }

        /// <summary>
        /// Gets a type of the notification collector
        /// </summary>
        public abstract NotificationCollectorType CollectorType { get; }
    }

    /// <summary>
    /// Represents a notification handler with unknown native type
    /// </summary>
    [Serializable]
    public sealed class UnknownNotificationCollector : NotificationCollector
    {
        /// <summary>
        /// This keeps whatever raw data could be read when the collector type was not recognized,
        /// together with the cause.
        /// </summary>
        private Hashtable properties;
        private readonly NotificationCollectorType collectorType;
        private readonly Exception error;

        /// <summary>
        /// Initializes a new instance of the UnknownNotificationCollector class
        /// </summary>
        /// <param name="collectorType">A type of the notification collector</param>
        /// <param name="properties">A collection of raw properties that describe the notification handler</param>
        /// <param name="error">An error object that describes a problem with the collector initialization</param>
        public UnknownNotificationCollector(NotificationCollectorType collectorType, Hashtable properties, Exception error)
        {
            // Unlike the concrete collectors, the type is taken from the caller rather than fixed
            // by the class.
            this.collectorType = collectorType;
            this.properties = properties;
            this.error = error;
        }

        /// <summary>
        /// Gets a type of the notification collector
        /// </summary>
        public override NotificationCollectorType CollectorType
        {
            get
            {
                return this.collectorType;
            }
        }

        /// <summary>
        /// Gets an error object that describes a problem with the collector initialization
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
        /// <summary>
        /// Gets a collection of raw properties that describe the notification handler
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                // This returns the stored table itself, so changes made by a caller change this
                // object.
                return properties;
            }
        }
    }

    /// <summary>
    /// Contains a value of an unknown stream type
    /// </summary>
    [Serializable]
    public sealed class UnknownNotificationStream : NotificationStream
    {
        /// <summary>
        /// Same pattern as UnknownNotificationCollector, with a stored component flag instead of a
        /// collector type.
        /// </summary>
        private Hashtable properties;
        private readonly JalderiaComponentFlag component;
        private readonly Exception error;

        /// <summary>
        /// Initializes a new instance of the UnknownNotificationStream class
        /// </summary>
        /// <param name="component">A flag of the component for which the notification is related</param>
        /// <param name="properties">A collection of raw properties describing notification handler</param>
        /// <param name="error">An error object that describes a problem with the notification initialization</param>
        public UnknownNotificationStream(JalderiaComponentFlag component, Hashtable properties, Exception error)
        {
            this.component = component;
            this.properties = properties;
            this.error = error;
        }

        /// <summary>
        /// Gets a component flag for which the notification is related
        /// </summary>
        public override JalderiaComponentFlag Component
        {
            get
            {
                // The flag given to the constructor is returned unchanged, not a fixed stream
                // flag.
                return component;
            }
        }

        /// <summary>
        /// Gets an error object that describes a problem with the notification stream initialization
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
        /// <summary>
        /// Gets a collection of raw properties that describe the notification handler
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                // This is the same table instance that was passed in, not a copy.
                return properties;
            }
        }
    }

    /// <summary>
    /// Represents a text template that is used by a notification collector to generate a message of the notification
    /// </summary>
    [Serializable]
    public class NotificationTextTemplate
    {
        /// <summary>
        /// An identifier of the event
        /// </summary>
        public Int64 EventId;
        /// <summary>
        /// A notification text template specific to the event
        /// </summary>
        public string Text;
        /// <summary>
        /// Indices of filter expression arguments that are parameters of the notification text template
        /// </summary>
        public Int32[] Fields;
    }

    /// <summary>
    /// Represents a notification collector
    /// </summary>
    [Serializable]
    public class SmtpNotificationCollector : NotificationCollector
    {

        /// <summary>
        /// Gets or sets a string expression of 'Sender' mail header field of the mail generated by the handler
        /// </summary>
        [PropertySetMember]
        public string From;
        /// <summary>
        /// Gets or sets a string expression of 'Sender' mail header field of the mail generated by the handler
        /// </summary>
        [PropertySetMember]
        public string FromName;
        /// <summary>
        /// Gets or sets a flag that defines whether an authentication procedure is required to send notification e-mails
        /// </summary>
        [PropertySetMember]
        public bool AuthenticationRequired;
        /// <summary>
        /// Gets or sets a flag that defines whether SMTP Secure Sockets Layer (SSL) must be used for communications with remote smtp host
        /// </summary>
        [PropertySetMember]
        public bool EnableSsl;

        /// <summary>
        /// Gets a type of the notification collector
        /// </summary>
        public override NotificationCollectorType CollectorType
        {
            get
            {
                // The type is fixed by the class, so it is not stored or serialized as a value.
                return NotificationCollectorType.Smtp;
            }
        }
    }

    /// <summary>
    /// Represents a notification collector
    /// </summary>
    [Serializable]
    public class SysLogNotificationCollector : NotificationCollector
    {
        /// <summary>
        /// Gets a type of the notification collector
        /// </summary>
        public override NotificationCollectorType CollectorType
        {
            get
            {
                // Only the inherited Host and Port describe this collector; the type is fixed to
                // SysLog.
                return NotificationCollectorType.SysLog;
            }
        }
    }

    /// <summary>
    /// Represents a notification handler with unknown native type
    /// </summary>
    [Serializable]
    public sealed class UnknownNotificationStreamCollector : NotificationStreamCollector
    {
        private Hashtable properties;
        private readonly Exception error;

        /// <summary>
        /// Initializes a new instance of the UnknownNotificationStreamCollector class
        /// </summary>
        /// <param name="properties">A collection of raw properties that describe the notification handler</param>
        /// <param name="error">An error object that describes a problem with the collector initialization</param>
        public UnknownNotificationStreamCollector(Hashtable properties, Exception error)
        {
            // Neither value is checked, so both may be null.
            this.error = error;
            this.properties = properties;
        }

        /// <summary>
        /// Gets an error object that describes a problem with the collector initialization
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
        /// <summary>
        /// Gets a collection of raw properties that describe the notification handler
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                // This is the caller's original table, shared rather than copied.
                return properties;
            }
        }
    }
}
