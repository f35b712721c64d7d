/*
 * Carries a policy reference through messaging in one of three forms: the full Policy, only its
 * Guid, or a JalderiaPolicyInfo. Every public constructor sets PolicyId, so the replacement check
 * can rely on it whichever form was used.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class PolicyMessage : Message
    {
        public PolicyMessage(JalderiaComponentFlag component, MessageOrigin origin, Policy policy)
            : base(component, origin)
        {
            Policy = policy;
            // PolicyId copies the policy's Id at construction time, so a later change to policy.Id
            // does not show up here.
            PolicyId = policy.Id;
        }

        /// <summary>
        /// Copy constructor used by Clone. It copies all three properties, so the clone refers to
        /// the same Policy object as the source.
        /// </summary>
        protected PolicyMessage(PolicyMessage message) : base(message)
        {
            Policy = message.Policy;
            PolicyId = message.PolicyId;
            PolicyInfo = message.PolicyInfo;
        }

        public PolicyMessage(JalderiaComponentFlag component, MessageOrigin origin, Guid policyId)
            : base(component, origin)
        {
            PolicyId = policyId;
        }

        public PolicyMessage(JalderiaComponentFlag component, MessageOrigin origin, JalderiaPolicyInfo policyInfo)
            : base(component, origin)
        {
            PolicyInfo = policyInfo;
            PolicyId = policyInfo.id;
        }

        #region Properties

        public JalderiaPolicyInfo PolicyInfo { get; set; }
        public Guid PolicyId { get; set; }
        public Policy Policy { get; private set; }

        #endregion

        #region Message implementation

        public override bool ReplaceableBy(Message message)
        {
            // The cast runs only after the base check passes, because && short-circuits. Two
            // messages about the same policy id then count as replaceable.
            return base.ReplaceableBy(message) && PolicyId == ((PolicyMessage)message).PolicyId;
        }

        public override object Clone()
        {
            return new PolicyMessage(this);
        }

        #endregion
    }
}
