/*
 * Message carrying a PolicyRule, optionally tagged with the Guid of its policy. When built without
 * that Guid, PolicyId keeps its default.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class PolicyRuleMessage : Message
    {
        public PolicyRuleMessage(JalderiaComponentFlag component, MessageOrigin origin, PolicyRule rule)
            : base(component, origin)
        {
            Rule = rule;
        }
        public PolicyRuleMessage(JalderiaComponentFlag component, MessageOrigin origin, PolicyRule rule, Guid policyId)
            : base(component, origin)
        {
            Rule = rule;
            PolicyId = policyId;
        }

        protected PolicyRuleMessage(PolicyRuleMessage message)
            : base(message)
        {
            Rule = message.Rule;
            PolicyId = message.PolicyId;
        }

        public PolicyRule Rule { get; private set; }
        public Guid PolicyId { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // Replaceability is keyed on the rule's Id only, so two messages for the same rule
            // still match when their PolicyId values differ, as long as the base check passes.
            return base.ReplaceableBy(message) && Rule.Id == ((PolicyRuleMessage)message).Rule.Id;
        }

        public override object Clone()
        {
            return new PolicyRuleMessage(this);
        }
    }
}
