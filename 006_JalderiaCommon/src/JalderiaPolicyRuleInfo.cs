/*
 * Serializable description of one policy rule with custom serialization: fields are written under
 * fixed names, and the Properties dictionary travels as a Hashtable that the deserializing
 * constructor turns back into a Dictionary, with a null dictionary staying null. GetDefaultValue
 * reads JalderiaPolicyRuleDefaultConfigurationValueAttribute marks on the rule type's enum member
 * to find the default for a given component and policy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaPolicyRuleInfo : ISerializable
    {
        /// <summary>
        /// Key under which the rule type is stored; the constructor and GetObjectData must use the
        /// same key for a round trip to work.
        /// </summary>
        public const String TypeFieldName = "type";

        public Guid id;
        public String name;
        public JalderiaPolicyRuleType type;
        public bool shared;
        public DateTime creationTime;
        public DateTime modificationTime;
        public Object parameters;

        public Dictionary<String, Object> Properties;
        
        /// <summary>
        /// Chains to this() so every field, including Properties when no table was stored, starts
        /// at its default before the stored values are read.
        /// </summary>
        public JalderiaPolicyRuleInfo( SerializationInfo info, StreamingContext context ) : this()
        {
            this.id = (Guid)info.GetValue("id", typeof(Guid));
            this.name = (String)info.GetValue("name", typeof(String));
            this.type = (JalderiaPolicyRuleType)info.GetValue(TypeFieldName, typeof(JalderiaPolicyRuleType));
            this.shared = (bool)info.GetValue("shared", typeof(bool));
            this.creationTime = (DateTime)info.GetValue("creationTime", typeof(DateTime));
            this.modificationTime = (DateTime)info.GetValue("modificationTime", typeof(DateTime));
            this.parameters = info.GetValue("parameters", typeof(Object));

            Hashtable properties = (Hashtable)info.GetValue("Properties", typeof(Hashtable));
            if (properties != null)
            {
                // Keys are cast to String, so a stored Hashtable holding a non-string key throws
                // InvalidCastException here.
                this.Properties = properties.Keys.Cast<String>().ToList().ToDictionary(c => c, c => properties[c]);
            }
        }

        public void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            info.AddValue("id", this.id, typeof(Guid));
            info.AddValue("name", this.name, typeof(String));
            info.AddValue(TypeFieldName, this.type, typeof(JalderiaPolicyRuleType));
            info.AddValue("shared", this.shared, typeof(Boolean));
            info.AddValue("creationTime", this.creationTime, typeof(DateTime));
            info.AddValue("modificationTime", this.modificationTime, typeof(DateTime));
            // parameters is written with its runtime type, so whatever object it holds must itself
            // be serializable.
            info.AddValue("parameters", this.parameters);
            Hashtable properties = null;
            if (this.Properties != null)
            {
                properties = new Hashtable();
                foreach (var property in this.Properties)
                {
                    properties.Add(property.Key, property.Value);
                }
            }
            // A null Properties is written as a null Hashtable, which the constructor reads back
            // as a null dictionary.
            info.AddValue("Properties", properties, typeof(Hashtable));
        }

        /// <summary>
        /// Returns null unless exactly one enum member matches ruleType and one of its attributes
        /// has the same policyType and a ComponentFlag containing every bit of component. For
        /// example, an attribute with A|B matches component A. The first such attribute wins.
        /// </summary>
        public static Object GetDefaultValue(JalderiaPolicyRuleType ruleType, JalderiaComponentFlag component, JalderiaPolicyType policyType)
        {
            var members = ReflectionHelper.GetEnumMember<JalderiaPolicyRuleType>(ruleType);
            if (1 == members.Length)
            {
                MemberInfo enumMember = members[0];
                Object[] attributes = enumMember.GetCustomAttributes(typeof(JalderiaPolicyRuleDefaultConfigurationValueAttribute), false);
                if (attributes.Length > 0)
                {
                    var attribute = attributes.OfType<JalderiaPolicyRuleDefaultConfigurationValueAttribute>().FirstOrDefault(
                        a => a.ComponentFlag.HasFlag(component) && (a.PolicyType == policyType));

                    if (null != attribute)
                    {
                        if (null != attribute.DefaultValueType)
                        {
                            // Convert.ChangeType turns an attribute constant such as an int into
                            // the IConvertible type named by DefaultValueType, such as long; a
                            // value that cannot be converted throws.
                            return Convert.ChangeType(attribute.DefaultValue, attribute.DefaultValueType);
                        }
                        else
                            return attribute.DefaultValue;
                    }
                }
            }
            return null;
        }
    }
}
