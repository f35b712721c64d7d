/*
 * Marks a policy-rule enum member with a default value for one policy type and set of component
 * flags, and AllowMultiple lets a rule carry one default per combination. DefaultValueType, when
 * given, is the type JalderiaPolicyRuleInfo.GetDefaultValue converts DefaultValue to.
 */
using System;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class JalderiaPolicyRuleDefaultConfigurationValueAttribute : Attribute
    {
        public JalderiaPolicyType PolicyType { get; private set; }

        public JalderiaComponentFlag ComponentFlag { get; private set; }

        public Object DefaultValue { get; private set; }

        public Type DefaultValueType { get; private set; }

        public JalderiaPolicyRuleDefaultConfigurationValueAttribute( JalderiaPolicyType policyType, JalderiaComponentFlag componentFlag, object defaultValue, Type defaultValueType = null )
        {
            this.PolicyType = policyType;
            this.ComponentFlag = componentFlag;
            this.DefaultValue = defaultValue;
            this.DefaultValueType = defaultValueType;
        }
    }
}
