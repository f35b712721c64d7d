namespace Jalderia.Sdk.Notifications
{
    #region Usings

    using Jalderia.Base;
    using Jalderia.ObjectModel.Notifications;

    #endregion

    /// <summary>
    /// This class represents the stream of event notifications.
    /// </summary>
    public sealed class EventNotificationStream : Notifications.NotificationStreamHelper<EventNotificationSearchFields, EventEventId>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventNotificationStream"/> class.
        /// </summary>
        /// <param name="infrastructure">
        /// Management infrastructure.
        /// </param>
        public EventNotificationStream(Infrastructure infrastructure)
            : base(infrastructure, ComponentId.Eventix)
        {
        }

        #endregion
    }
}
