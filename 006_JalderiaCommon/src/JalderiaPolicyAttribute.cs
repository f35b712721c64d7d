/*
 * Links policy-rule enum members to the policy types they may be used in, through
 * JalderiaPolicyAttribute marks on each member read by reflection. GetRulePolicies goes from one
 * rule type to its policy types, and GetPolicyRules goes the other way by scanning every rule
 * type. Both treat a rule with no attribute as usable in every policy, so the two lookups give
 * matching answers from the same marks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Jalderia.Common
{
    /// <summary>
    /// AllowMultiple lets one rule member carry several policies, one attribute per policy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class JalderiaPolicyAttribute : Attribute
    {
        public JalderiaPolicyType PolicyType { get; private set; }

        public JalderiaPolicyAttribute( JalderiaPolicyType policy )
        {
            this.PolicyType = policy;
        }

        /// <summary>
        /// Returns an empty array when no enum member is found for ruleType; otherwise the policies
        /// named by the member's attributes, one entry per attribute, so the same policy marked
        /// twice appears twice.
        /// </summary>
        public static JalderiaPolicyType[] GetRulePolicies( JalderiaPolicyRuleType ruleType )
        {
            var results = new List<JalderiaPolicyType>();

            MemberInfo[] memberInfo = ReflectionHelper.GetEnumMember<JalderiaPolicyRuleType>(ruleType);
            if (memberInfo.Length > 0)
            {
                JalderiaPolicyAttribute[] policyAttributes = Attribute.GetCustomAttributes(memberInfo[0], typeof (JalderiaPolicyAttribute)) as JalderiaPolicyAttribute[];

                if (policyAttributes == null || policyAttributes.Length == 0)
                {
                    //If there no attribute specified than rule could be used in any policy 
                    var policies = ReflectionHelper.GetEnumValues(typeof(JalderiaPolicyType)) as JalderiaPolicyType[];
                    results.AddRange(policies);
                }
                else
                {
                    foreach (JalderiaPolicyAttribute attr in policyAttributes)
                    {
                        if (attr != null)
                        {
                            results.Add(attr.PolicyType);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Scans every JalderiaPolicyRuleType value; a marked rule is added once for each of its
        /// attributes naming policyType, and an unmarked rule is added for any policyType.
        /// </summary>
        public static JalderiaPolicyRuleType[] GetPolicyRules( JalderiaPolicyType policyType )
        {
            List<JalderiaPolicyRuleType> results = new List<JalderiaPolicyRuleType>();
            JalderiaPolicyRuleType[] policyRules = ReflectionHelper.GetEnumValues(typeof(JalderiaPolicyRuleType)) as JalderiaPolicyRuleType[];

            foreach (JalderiaPolicyRuleType rule in policyRules)
            {
                MemberInfo[] members = ReflectionHelper.GetEnumMember<JalderiaPolicyRuleType>(rule);
                if (members.Length > 0)
                {
                    JalderiaPolicyAttribute[] attributes = Attribute.GetCustomAttributes(members[0], typeof (JalderiaPolicyAttribute)) as JalderiaPolicyAttribute[];

                    if (attributes == null || attributes.Length == 0)
                    {
                        //If there are no attributes than rule could be applied to any policy
                        results.Add(rule);
                    }
                    else
                    {
                        foreach (JalderiaPolicyAttribute attr in attributes)
                        {
                            if (attr != null)
                            {
                                if (attr.PolicyType == policyType)
                                {
                                    results.Add(rule);
                                }
                            }
                        }
                    }
                }
            }

            return results.ToArray();
        }
    }
}
