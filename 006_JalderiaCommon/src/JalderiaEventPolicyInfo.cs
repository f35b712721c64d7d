/*
 * Holds serializable copies of policy and policy-rule data for events. The policy struct prints
 * its fields directly. The rule struct prints through the reflection-based
 * JalderiaEventObjectInfo.ValueToString, which walks its public fields and properties.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventPolicyInfo : IFormattable
    {
        public Guid id;
        public string name;
        public JalderiaPolicyType type;
        public JalderiaComponentFlag componentMask;
        public bool disable;
        public bool oneshot;

        /// <summary>
        /// componentMask is a JalderiaComponentFlag copied as it is. Its text form is whatever the
        /// enum prints for that value.
        /// </summary>
        public JalderiaEventPolicyInfo(JalderiaPolicyInfo policyInfo)
        {
            this.id = policyInfo.id;
            this.name = policyInfo.name;
            this.type = policyInfo.type;
            this.componentMask = policyInfo.componentMask;
            this.disable = policyInfo.disable;
            this.oneshot = policyInfo.oneshot;
        }

        public override string ToString()
        {
            return string.Format("id = {0}; name = {1}; type = {2}; componentMask = {3}; disable = {4}; oneshot = {5}", this.id, this.name, this.type, this.componentMask, this.disable, this.oneshot);
        }

        #region IFormattable Members

        /// <summary>
        /// The format argument is ignored. A null provider returns ToString(). Otherwise the text
        /// is built with the given provider.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
            {
                return this.ToString();
            }
            else
            {
                return string.Format(formatProvider, "id = {0}; name = {1}; type = {2}; disable = {3}; componentMask = {4}", this.id, this.name, this.type, this.disable, this.componentMask);
            }
        }

        #endregion
    }

    [Serializable]
    public struct JalderiaEventPolicyRuleInfo
    {
        public Guid id;
        public string name;
        public JalderiaPolicyRuleType type;
        public bool shared;
        public DateTime creationTime;
        public DateTime modificationTime;
        public object parameters;

        /// <summary>
        /// parameters is copied by reference as an object of any type. When the rule is printed,
        /// its content is expanded by ValueToString.
        /// </summary>
        public JalderiaEventPolicyRuleInfo(JalderiaPolicyRuleInfo ruleInfo)
        {
            this.id = ruleInfo.id;
            this.name = ruleInfo.name;
            this.type = ruleInfo.type;
            this.shared = ruleInfo.shared;
            this.creationTime = ruleInfo.creationTime;
            this.modificationTime = ruleInfo.modificationTime;
            this.parameters = ruleInfo.parameters;
        }

        /// <summary>
        /// ValueToString finds this struct's ToString on the call stack, and the struct's namespace
        /// starts with "Jalderia.". So it does not call back into ToString. Instead it lists the
        /// public fields sorted by name, such as creationTime = ..., id = ..., parameters = ....
        /// Nested objects are cut off after ten levels of recursion.
        /// </summary>
        public override string ToString()
        {
            return JalderiaEventObjectInfo.ValueToString(this);
        }
    }
}
