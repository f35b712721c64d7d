using System;
using System.Data;
using Jalderia.Base;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// An attribute to mark a method to be used to configure a notification collector
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NotificationCollectorConfigurationAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the NotificationCollectorConfigurationAttribute class
        /// </summary>
        /// <param name="flagName">A name of a flag that is associated with the configuration method</param>
        public NotificationCollectorConfigurationAttribute(string flagName)
        {
            // Without a method name, the configuration method is looked up as "Configure".
            FlagName = flagName;
            MethodName = "Configure";
        }
        /// <summary>
        /// Initializes a new instance of the NotificationCollectorConfigurationAttribute class
        /// </summary>
        /// <param name="flagName">A name of a flag that is associated with the configuration method</param>
        /// <param name="methodName">A name of the configuration method</param>
        public NotificationCollectorConfigurationAttribute(string flagName, string methodName)
        {
            // Neither argument is checked, so null names are stored as given.
            FlagName = flagName;
            MethodName = methodName;
        }

        /// <summary>
        /// Gets or sets a name of a flag that is associated with the configuration method
        /// </summary>
        public string FlagName { get; set; }

        /// <summary>
        /// Gets or sets a name of the configuration method
        /// </summary>
        public string MethodName { get; set; }
    }

    /// <summary>
    /// Describes a possible value of a notification field
    /// </summary>
    [Serializable]
    public class NotificationFieldValue
    {
        /// <summary>
        /// A value of the field
        /// </summary>
        public object Value;

        /// <summary>
        /// A name that may be used to represent the value instead of the value itself
        /// </summary>
        public string Name;

        /// <summary>
        /// A description that may be used to represent the value instead of the value itself
        /// </summary>
        public string Description;
    }

    /// <summary>
    /// An attribute to mark an enum-class to be used as event identifier
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class NotificationEventIdAttribute : Attribute
    {
        /// <summary>
        /// An unique event identifier for a notification class.
        /// This field defines what its name represents event ids.
        /// </summary>
        /// <remarks>See <see cref="NotificationField"/> for more details.</remarks>
        public long EventIdFieldId;

        /// <summary>
        /// Defines a notification event id enum with predefined value of the <see cref="EventIdFieldId"/> field.
        /// </summary>
        /// <param name="eventIdType">A type that defines event ids</param>
        public NotificationEventIdAttribute(Type eventIdType)
            : this(1, eventIdType)
        {

        }

        /// <summary>
        /// Defines a notification event id enum.
        /// </summary>
        /// <param name="eventIdFieldId">An unique event identifier for a notification class. 
        /// This field defines what its name represents event ids.</param>
        /// <param name="eventIdType">A type that defines event ids</param>
        public NotificationEventIdAttribute(long eventIdFieldId, Type eventIdType)
        {
            // The one-argument constructor passes 1, which is the id of Notification.EventId. Both
            // values are stored unchecked.
            this.EventIdFieldId = eventIdFieldId;
            this.EventIdType = eventIdType;
        }

        /// <summary>
        /// A field that represents event identifier
        /// </summary>
        public readonly Type EventIdType;
    }

    /// <summary>
    /// Describes a notification field
    /// </summary>
    [Serializable]
    public class NotificationField
    {
        /// <summary>
        /// An unique identifier of a field
        /// </summary>
        public long Id;

        /// <summary>
        /// A name of the field
        /// </summary>
        public string Name;

        /// <summary>
        /// A description of the field
        /// </summary>
        public string Description;

        /// <summary>
        /// A type of the field
        /// </summary>
        public Type FieldType;

        /// <summary>
        /// A set of filter operators that can be applied to the field when a filter is created
        /// </summary>
        public SearchFilterOperator FilterOperators;

        /// <summary>
        /// A described set of possible values of the field
        /// </summary>
        public NotificationFieldValue[] Values;
    }

    /// <summary>
    /// An attribute to mark notification fields of an event notification
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class NotificationFieldAttribute : Attribute
    {
        /// <summary>
        /// An unique identifier of a field
        /// </summary>
        public readonly long FieldId;

        /// <summary>
        /// A set of filter operators that can be applied to the field when a filter is created.
        /// </summary>
        /// <remarks>By default, it allows to apply all filters.</remarks>
        public readonly SearchFilterOperator FilterOperators;

        /// <summary>
        /// Defines a notification field.
        /// </summary>
        /// <param name="fieldId">An unique field identifier</param>
        public NotificationFieldAttribute(long fieldId)
            : this(fieldId, SearchFilterOperator.All)
        {

        }

        /// <summary>
        /// Defines a notification field
        /// </summary>
        /// <param name="fieldId">An unique field identifier</param>
        /// <param name="filterOperators">A set of filter operators that can be applied to the field when a filter is created</param>
        public NotificationFieldAttribute(long fieldId, SearchFilterOperator filterOperators)
        {
            // The one-argument constructor passes SearchFilterOperator.All, so a field allows
            // every operator unless it is narrowed here.
            FieldId = fieldId;
            FilterOperators = filterOperators;
        }
    }
}
