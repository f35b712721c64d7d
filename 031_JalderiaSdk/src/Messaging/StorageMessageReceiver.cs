/*
 * Mirrors storage messages from the Storage component into Infrastructure.Storages. Each
 * StorageMessage in a batch is applied by origin: Add appends the storage, Update refreshes the
 * local storage with the same id, and Delete removes it if present. Other message types are
 * skipped and true is returned after the batch.
 */
namespace Jalderia.Sdk.Messaging
{
    using Jalderia.Base.Tracing;
    using Jalderia.Common;
    using Jalderia.ObjectModel.Messaging;
    using Jalderia.Sdk.Storages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class StorageMessageReceiver : MessageReceiverHelper
    {
        /// <summary>
        /// Each read builds a new filter admitting StorageMessage from the Storage component.
        /// </summary>
        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                filter.AddCriterion(JalderiaComponentFlag.Storage, typeof(StorageMessage));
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
                return new MessageSubscriptionProperties()
                {
                    MessageFilter = Filter,
                    DeliveryDelay = 1
                };
            }
        }

        internal StorageMessageReceiver(Infrastructure infrastructure)
            : base(infrastructure, Properties)
        {
        }

        protected override bool ReceiveMessagesInternal(Guid subscriptionId, IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                if (message is StorageMessage)
                {
                    // The message's storage object, whose lowercase id and name fields drive the
                    // lookups and the trace below.
                    var storage = ((StorageMessage)message).Storage;
                    MessageOrigin origin = message.Origin;

                    switch (origin)
                    {
                        case MessageOrigin.Add:
                            // Add passes the object to AddInternal with no lookup by id.
                            this.Infrastructure.Storages.AddInternal(storage);
                            break;

                        case MessageOrigin.Update:
                            // Unlike the policy and notification-stream receivers, an Update for a
                            // storage not held locally is not added; it is only traced at Error
                            // level with its name and id.
                            if (this.Infrastructure.Storages.Any(s => s.Id == storage.id))
                            {
                                this.Infrastructure.Storages.First(s => s.Id == storage.id).RefreshInternal(storage);
                            }
                            else
                            {
                                TraceSourceExtension.TraceMessage(
                                    Infrastructure.TraceSource,
                                    System.Diagnostics.TraceEventType.Error,
                                    "storage hasn't been refreshed at the local collection because it isn't found at local collection, storage name:{0}, id:{1}",
                                    storage.name, storage.id);
                            }
                            break;

                        case MessageOrigin.Delete:
                            // There is no default case: origins other than Add, Update and Delete
                            // leave the collection untouched, and a Delete for an unknown id is
                            // silent.
                            if (this.Infrastructure.Storages.Any(s => s.Id == storage.id))
                            {
                                Storage stor = this.Infrastructure.Storages.First(s => s.Id == storage.id);
                                this.Infrastructure.Storages.RemoveInternal(stor);
                            }
                            break;
                    }
                }
            }

            return true;
        }
    }
}
