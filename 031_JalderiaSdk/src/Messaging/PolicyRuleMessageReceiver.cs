/*
 * Applies policy-rule messages from the Directory component to the Rules list of the owning policy
 * in Infrastructure.Policies. For each non-shared rule it finds the policy by the message's
 * PolicyId; when that policy is missing, Add, Update and Delete each write an Error trace and skip
 * the message. Otherwise Add appends a new Sdk rule built from the converted rule, Update
 * refreshes the rule with the same Id or appends it, and Delete removes it if present. The method
 * returns true after the batch.
 */
namespace Jalderia.Sdk.Messaging
{
    using Jalderia.Base.Tracing;
    using Jalderia.Common;
    using Jalderia.ObjectModel;
    using Jalderia.ObjectModel.Messaging;
    using Jalderia.Sdk.Directory.Policies;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Policy = Jalderia.Sdk.Directory.Policies.Policy;

    internal class PolicyRuleMessageReceiver : MessageReceiverHelper
    {
        /// <summary>
        /// Each read builds a new filter admitting PolicyRuleMessage from the Directory component.
        /// </summary>
        protected static MessageFilter Filter
        {
            get
            {
                MessageFilter filter = new MessageFilter();
                filter.AddCriterion(JalderiaComponentFlag.Directory, typeof(PolicyRuleMessage));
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

        internal PolicyRuleMessageReceiver(Infrastructure infrastructure)
            : base(infrastructure, Properties)
        {
        }

        protected override bool ReceiveMessagesInternal(System.Guid subscriptionId, IEnumerable<Message> messages)
        {
            foreach (Message message in messages)
            {
                if (message is PolicyRuleMessage)
                {
                    // Fully qualified because Jalderia.Sdk.Directory.Policies also defines a
                    // PolicyRule; this ObjectModel rule is converted with PolicyRule2Info before
                    // it is stored.
                    Jalderia.ObjectModel.PolicyRule newRule = ((PolicyRuleMessage)message).Rule;

                    // Shared rules are skipped for every origin, so they never enter any policy's
                    // local rule list here.
                    if (!newRule.IsShared)
                    {
                        // The owning policy is looked up once, by the message's PolicyId, before
                        // the origin is examined; FirstOrDefault yields null when it is not held
                        // locally.
                        Policy policy = 
                            this.Infrastructure.Policies.FirstOrDefault(p => p.Id == ((PolicyRuleMessage)message).PolicyId);

                        switch (message.Origin)
                        {
                            case MessageOrigin.Add:
                                // Without a local policy the rule cannot be attached, so the
                                // message is only traced at Error level and dropped.
                                if (policy == null)
                                {
                                    TraceSourceExtension.TraceMessage(Infrastructure.TraceSource,
                                        TraceEventType.Error, "cannot add rule for policy because policy hasn't been found at local collection, policy id:{0}",
                                        ((PolicyRuleMessage)message).PolicyId);
                                }
                                else
                                {
                                    // The ObjectModel rule is converted to its info form and
                                    // wrapped in a new Sdk PolicyRule bound to this
                                    // Infrastructure; no check for an existing rule id is made.
                                    policy.Rules.AddInternal(new Jalderia.Sdk.Directory.Policies.PolicyRule(this.Infrastructure,
                                        JalderiaConverter.PolicyRule2Info(newRule)));
                                }
                                break;
                            case MessageOrigin.Update:
                                if (policy == null)
                                {
                                    TraceSourceExtension.TraceMessage(Infrastructure.TraceSource,
                                        TraceEventType.Error, "cannot update rule for policy because policy hasn't been found at local collection, policy id:{0}",
                                        ((PolicyRuleMessage)message).PolicyId);
                                }
                                else
                                {
                                    // Any guards First; an Update for a rule the policy does not
                                    // yet hold adds it, the same way Add does.
                                    if (policy.Rules.Any(r => r.Id == newRule.Id))
                                    {
                                        policy.Rules.First(r => r.Id == newRule.Id).RefreshInternal(JalderiaConverter.PolicyRule2Info(newRule));
                                    }
                                    else
                                    {
                                        policy.Rules.AddInternal(new Jalderia.Sdk.Directory.Policies.PolicyRule(this.Infrastructure,
                                            JalderiaConverter.PolicyRule2Info(newRule)));
                                    }
                                }
                                break;
                            case MessageOrigin.Delete:
                                if (policy == null)
                                {
                                    // The trace names the policy id and the rule id.
                                    TraceSourceExtension.TraceMessage(Infrastructure.TraceSource,
                                        TraceEventType.Error, 
                                        "cannot delete rule for policy because policy hasn't been found at local collection, policy id:{0}, rule id: {1}", 
                                        ((PolicyRuleMessage)message).PolicyId, newRule.Id);
                                }
                                else
                                {
                                    // A Delete for a rule id the policy does not hold is ignored
                                    // without a trace, unlike a missing policy.
                                    if (policy.Rules.Any(r => r.Id == newRule.Id))
                                    {
                                        Jalderia.Sdk.Directory.Policies.PolicyRule rule =
                                            policy.Rules.First(r => r.Id == newRule.Id);

                                        policy.Rules.RemoveInternal(rule);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return true;
        }
    }
}
