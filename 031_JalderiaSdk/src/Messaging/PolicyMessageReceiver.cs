/*
 * Mirrors policy messages from the Directory component into Infrastructure.Policies, using the
 * same subscribe-then-walk pattern as the other receivers here. Add appends the policy info,
 * Update refreshes the policy with the matching id or appends it if absent, and Delete removes the
 * policy found by the message's PolicyId; other messages and origins are skipped and true is
 * returned.
 */
namespace Jalderia.Sdk.Messaging
{
    using Jalderia.Common;
    using Jalderia.ObjectModel.Messaging;
    using Jalderia.Sdk.Directory.Policies;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class PolicyMessageReceiver : MessageReceiverHelper
    {
        /// <summary>
        /// Each read builds a new filter admitting PolicyMessage from the Directory component.
        /// </summary>
        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                filter.AddCriterion(JalderiaComponentFlag.Directory, typeof(PolicyMessage));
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

        internal PolicyMessageReceiver(Infrastructure infrastructure)
            : base(infrastructure, Properties)
        {
        }

        protected override bool ReceiveMessagesInternal(Guid subscriptionId, IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                if (message is PolicyMessage)
                {
                    // Update matches on the info's lowercase id field, while Delete matches on the
                    // PolicyId carried by the message itself.
                    JalderiaPolicyInfo newPolicy = ((PolicyMessage)message).PolicyInfo;
                    Guid policyId = ((PolicyMessage)message).PolicyId;
                    switch (message.Origin)
                    {
                        case MessageOrigin.Add:
                            this.Infrastructure.Policies.AddInternal(newPolicy);
                            break;
                        case MessageOrigin.Update:
                            // Any guards First against throwing; an Update for a policy not held
                            // locally falls back to adding it.
                            if (this.Infrastructure.Policies.Any(pol => pol.Id == newPolicy.id))
                            {
                                this.Infrastructure.Policies.First(pol => pol.Id == newPolicy.id).RefreshInternal(newPolicy);
                            }
                            else
                            {
                                this.Infrastructure.Policies.AddInternal(newPolicy);
                            }
                            break;
                        case MessageOrigin.Delete:
                            // A Delete for an id not in the local collection is ignored without a
                            // trace.
                            if (this.Infrastructure.Policies.Any(pol => pol.Id == policyId))
                            {
                                Policy policy = this.Infrastructure.Policies.First(pol => pol.Id == policyId);
                                this.Infrastructure.Policies.RemoveInternal(policy);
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
