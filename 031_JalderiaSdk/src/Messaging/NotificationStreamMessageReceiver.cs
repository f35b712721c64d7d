/*
 * Mirrors notification-stream messages into Infrastructure.NotificationStreams. The constructor
 * hands the base class a subscription built from the static filter and properties.
 * ReceiveMessagesInternal then walks each delivered batch: Add appends the stream, Update
 * refreshes the local stream with the same StreamId or appends it when none exists, and Delete
 * removes the match if present. Messages of other types and other origins are skipped, and the
 * method returns true once the batch is walked.
 */
namespace Jalderia.Sdk.Messaging
{
    using Jalderia.Common;
    using Jalderia.ObjectModel.Messaging;
    using Jalderia.ObjectModel.Notifications;
    using Jalderia.Sdk.Notifications;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NotificationStream = Jalderia.ObjectModel.Notifications.NotificationStream;

    internal class NotificationStreamMessageReceiver : MessageReceiverHelper
    {
        /// <summary>
        /// Each read builds a new filter admitting NotificationStreamMessage from the Notification
        /// component.
        /// </summary>
        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                filter.AddCriterion(JalderiaComponentFlag.Notification, typeof(NotificationStreamMessage));
                return filter;
            }
            private set
            {
            }
        }

        private static MessageSubscriptionProperties Properties 
        { 
            get 
            { 
                // The subscription passed to the base constructor pairs this filter with a
                // delivery delay of 1.
                return new MessageSubscriptionProperties { DeliveryDelay = 1, MessageFilter = Filter };
            }
        }

        internal NotificationStreamMessageReceiver(Infrastructure infrastructure) 
            : base (infrastructure, Properties)
        { 
        }

        protected override bool ReceiveMessagesInternal(Guid subscriptionId, IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                if (message is NotificationStreamMessage)
                {
                    // The aliased ObjectModel stream carried by the message, distinct from the
                    // Sdk.Notifications stream type held in the local collection.
                    NotificationStream newStream = ((NotificationStreamMessage)message).Stream;
                    switch (message.Origin)
                    {
                        // Add does no StreamId lookup, so the stream goes straight to AddInternal.
                        case MessageOrigin.Add:
                            this.Infrastructure.NotificationStreams.AddInternal(newStream);
                            break;
                        case MessageOrigin.Update:
                            // Any guards the First call, which would throw on no match; an Update
                            // for an unknown stream is added instead.
                            if (this.Infrastructure.NotificationStreams.Any(
                                str => str.StreamId == newStream.StreamId))
                            {
                                this.Infrastructure.NotificationStreams.First(
                                    str => str.StreamId == newStream.StreamId).RefreshStream(newStream);
                            }
                            else
                            {
                                this.Infrastructure.NotificationStreams.AddInternal(newStream);
                            }
                            break;
                        case MessageOrigin.Delete:
                            // A Delete for a StreamId not held locally does nothing.
                            if (this.Infrastructure.NotificationStreams.Any(
                                str => str.StreamId == newStream.StreamId))
                            {
                                Jalderia.Sdk.Notifications.NotificationStream stream = this.Infrastructure.NotificationStreams.First(
                                    str => str.StreamId == newStream.StreamId);

                                this.Infrastructure.NotificationStreams.RemoveInternal(stream);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return true;
        }
    }
}
