/*
 * Narrows the base EventCollection to one policy: its EventSearchFilter selects events whose
 * PolicyId equals this policy's Id.
 */
using Jalderia.Common;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Events;

namespace Jalderia.Sdk.Directory
{
    public sealed class PolicyEventCollection : EventCollection
    {
        private readonly Policy policy;

        internal PolicyEventCollection( Policy policy )
            : base( policy.Infrastructure )
        {
            this.policy = policy;
        }

        public Policy Policy => policy;

        protected override JalderiaSearchFilter<JalderiaEventField> EventSearchFilter
        {
            get
            {
                // A new filter object is built on each read, so it uses whatever Policy.Id holds
                // at that moment.
                return new JalderiaSearchFilter<JalderiaEventField>
                {
                    field = JalderiaEventField.PolicyId,
                    filterOperator = Base.SearchFilterOperator.Equal,
                    value = Policy.Id
                };
            }
        }
    }
}
