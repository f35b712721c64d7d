/*
 * Maps policy and policy-rule enum members to component flags through a
 * JalderiaComponentMaskAttribute placed on each member's field, read by reflection via
 * ReflectionHelper.GetEnumMember. GetComponentMask ORs together the masks of a set of rules'
 * types, GetPolicyComponentMask gives one policy type's mask, and GetComponentPolicies lists the
 * policy types whose mask covers a requested set of flags. The lookups treat a member without the
 * attribute differently: a rule adds nothing to the mask, while a policy counts as All or as
 * matching any component.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class JalderiaComponentMaskAttribute : Attribute
    {
        public JalderiaComponentFlag ComponentMask { get; private set; }
        
        public JalderiaComponentMaskAttribute( JalderiaComponentFlag componentMask )
        {
            this.ComponentMask = componentMask;
        }

        /// <summary>
        /// Starts from Unknown and ORs in the mask attribute of each rule's type member, so rules
        /// whose type has no attribute or no matching member add nothing, and an empty argument
        /// list gives Unknown.
        /// </summary>
        public static     JalderiaComponentFlag		GetComponentMask		( params JalderiaPolicyRuleInfo[] rules )
		{
			JalderiaComponentFlag mask = JalderiaComponentFlag.Unknown;
			
			foreach( JalderiaPolicyRuleInfo ruleInfo in rules )
			{
                var members = ReflectionHelper.GetEnumMember<JalderiaPolicyRuleType>(ruleInfo.type);

                if (members != null && members.Length > 0)
                {
                    // Only the first member returned for the value is inspected.
                    JalderiaComponentMaskAttribute maskAttribute = Attribute.GetCustomAttribute(members[0], typeof(JalderiaComponentMaskAttribute)) as JalderiaComponentMaskAttribute;
                    if (maskAttribute != null)
                    {
                        mask |= maskAttribute.ComponentMask;
                    }
                }
			}

			return mask;
		}
        /// <summary>
        /// Returns mask for policy
        /// </summary>
        /// <param name="policyType">policy type</param>
        /// <returns>component mask, or JalderiaComponentFlag.All for policies without attribute</returns>
        public static JalderiaComponentFlag GetPolicyComponentMask( JalderiaPolicyType policyType )
        {
            JalderiaComponentFlag _componentMask = JalderiaComponentFlag.Unknown;
            MemberInfo[] _memberInfo = ReflectionHelper.GetEnumMember<JalderiaPolicyType>(policyType);
            // If the lookup returns no member the result stays Unknown; only a found member
            // without the attribute yields All.
            if (_memberInfo.Length > 0)
            {
                JalderiaComponentMaskAttribute _attribute = Attribute.GetCustomAttribute(_memberInfo[0],
                                                                                typeof (JalderiaComponentMaskAttribute)) as
                                                   JalderiaComponentMaskAttribute;
                if (_attribute != null)
                {
                    _componentMask = _attribute.ComponentMask;
                }
                else
                {
                    //if no attribute - use for all components
                    _componentMask = JalderiaComponentFlag.All;
                }
            }
            return _componentMask;
        }

        /// <summary>
        /// Returns all policies for component
        /// </summary>
        /// <param name="componentFlag">Component flags</param>
        /// <returns>policies for component</returns>
        public static JalderiaPolicyType[] GetComponentPolicies( JalderiaComponentFlag componentFlag )
        {
            List<JalderiaPolicyType> _policies = new List<JalderiaPolicyType>();
            JalderiaPolicyType[] values = ReflectionHelper.GetEnumValues(typeof(JalderiaPolicyType)) as JalderiaPolicyType[];

            foreach (JalderiaPolicyType _policyType in values)
            {
                var members = ReflectionHelper.GetEnumMember<JalderiaPolicyType>(_policyType);

                if (members != null && members.Length > 0)
                {
                    JalderiaComponentMaskAttribute _attribute = Attribute.GetCustomAttribute(members[0], typeof (JalderiaComponentMaskAttribute)) as JalderiaComponentMaskAttribute;

                    // A policy qualifies when every requested bit is set in its mask: a mask of
                    // A|B matches a request for A but not for A|C. Policies without the attribute
                    // match any request.
                    if (_attribute == null)
                        _policies.Add(_policyType);
                    else if ((_attribute.ComponentMask & componentFlag) == componentFlag)
                        _policies.Add(_policyType);
                }
            }

            return _policies.ToArray();
        }
    }
}
