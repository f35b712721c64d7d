/*
 * Describes a policy: its identity, type, component mask, timestamps, rules, target computers and
 * free-form properties. CalculateModificationTime folds the rules' timestamps into the policy's
 * own, and Clone makes a shallow copy that shares the collections with the source.
 */
using System;
using System.Collections.Generic;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class Policy
    {
        #region ctors

        /// <summary>
        /// Generates a fresh Guid for the new policy and passes it to the full constructor.
        /// </summary>
        public Policy(JalderiaPolicyType policyType, bool isOneshot, JalderiaComponentFlag componentMask) : this(policyType, isOneshot, componentMask, Guid.NewGuid())
        {
        }

        public Policy(JalderiaPolicyType policyType, bool isOneshot, JalderiaComponentFlag componentMask, Guid policyId)
        {
            PolicyType = policyType;
            IsOneshot = isOneshot;
            ComponentMask = componentMask;
            Id = policyId;
        }

        /// <summary>
        /// Leaves every property at its default. Clone uses this constructor and then sets each
        /// property itself.
        /// </summary>
        public Policy() { }

        #endregion

        #region Properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public JalderiaPolicyType PolicyType { get; set; }
        public bool Disable { get; set; }
        public bool IsOneshot { get; set; }
        public JalderiaComponentFlag ComponentMask { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime ModificationTime { get; set; }
        public string Description { get; set; }
        public IEnumerable<PolicyRule> Rules { get; set; }
        public IEnumerable<Guid> Computers { get; set; }
        public string HelpdeskTag { get; set; }
        public Dictionary<string, object> Properties { get; set; }
        public TaskResultStatus? Status { get; set; }
        public DateTime? FinishTime { get; set; }
        public bool IsJob { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Starts from the policy's own ModificationTime and keeps the latest rule time. For
        /// example, a policy at 10:00 with rules at 09:00 and 11:00 yields 11:00. Rules is
        /// enumerated directly, so it has to be assigned before this is called.
        /// </summary>
        public DateTime CalculateModificationTime()
        {
            var result = ModificationTime;
            foreach (var rule in Rules)
            {
                if (rule.ModificationTime > result)
                {
                    result = rule.ModificationTime;
                }
            }
            return result;
        }

        public Policy Clone()
        {
            // Rules, Computers and Properties are copied by reference, so a change made to one of
            // those collections through the clone also shows up on the original.
            return new Policy
                       {
                           Id = Id,
                           Name = Name,
                           PolicyType = PolicyType,
                           Disable = Disable,
                           IsOneshot = IsOneshot,
                           ComponentMask = ComponentMask,
                           CreationTime = CreationTime,
                           ModificationTime = ModificationTime,
                           Description = Description,
                           Rules = Rules,
                           Computers = Computers,
                           HelpdeskTag = HelpdeskTag,
                           Properties = Properties,
                           Status = Status,
                           FinishTime = FinishTime,
                           IsJob = IsJob
                       };
        }

        #endregion

        public override string ToString()
        {
            // Returns null when Name was never set.
            return Name;
        }
    }
}
