/*
 * A rule belonging to a policy, with custom serialization that keeps the field-named layout of
 * default serialization while storing Properties as a Hashtable. GetObjectData writes each
 * property under a backing-field key. The serialization constructor reads the same keys back,
 * first trying Properties as a Hashtable and falling back to a Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class PolicyRule : ISerializable
    {
        /// <summary>
        /// Each new rule gets a fresh Id. The serialization constructor also runs this and then
        /// overwrites the Id with the stored one.
        /// </summary>
        public PolicyRule() { Id = Guid.NewGuid(); }

        public PolicyRule(JalderiaPolicyRuleType ruleType, bool isShared) : this() { RuleType = ruleType; IsShared = isShared; }

        #region Implementation of ISerializable

        public PolicyRule(SerializationInfo info, StreamingContext context) : this()
        {
            Id = (Guid)info.GetValue("<Id>k__BackingField", typeof(Guid));
            Name = (string)info.GetValue("<Name>k__BackingField", typeof(string));
            RuleType = (JalderiaPolicyRuleType)info.GetValue("<RuleType>k__BackingField", typeof(JalderiaPolicyRuleType));
            IsShared = (bool)info.GetValue("<IsShared>k__BackingField", typeof(bool));
            CreationTime = (DateTime)info.GetValue("<CreationTime>k__BackingField", typeof(DateTime));
            ModificationTime = (DateTime)info.GetValue("<ModificationTime>k__BackingField", typeof(DateTime));
            // Parameters is read as a plain object, so whatever was written under this key comes
            // back without conversion.
            Parameters = info.GetValue("<Parameters>k__BackingField", typeof(object));

            try
            {
                // A Hashtable stored under this key is converted into a Dictionary. For example, a
                // table holding "a" → 1 becomes a Dictionary with key "a" and value 1. A null
                // Hashtable leaves Properties null.
                var hash = (System.Collections.Hashtable)info.GetValue("<Properties>k__BackingField", typeof(System.Collections.Hashtable));

                if (hash != null)
                {
                    // Keys must be strings: a non-string key makes Cast throw, which sends control
                    // to the catch below.
                    Properties = hash.Keys.Cast<string>().ToList().ToDictionary(c => c, c => hash[c]);
                }
            }
            catch
            {
                // Runs when the stored value cannot be read as a Hashtable of string keys, for
                // example when the stream holds a Dictionary under this key.
                Properties = (Dictionary<string, object>)info.GetValue("<Properties>k__BackingField", typeof(Dictionary<string, object>));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            info.AddValue("<Id>k__BackingField", Id, typeof(Guid));
            info.AddValue("<Name>k__BackingField", Name, typeof(string));
            info.AddValue("<RuleType>k__BackingField", RuleType, typeof(JalderiaPolicyRuleType));
            info.AddValue("<IsShared>k__BackingField", IsShared, typeof(bool));
            info.AddValue("<CreationTime>k__BackingField", CreationTime, typeof(DateTime));
            info.AddValue("<ModificationTime>k__BackingField", ModificationTime, typeof(DateTime));
            info.AddValue("<Parameters>k__BackingField", Parameters);

            System.Collections.Hashtable hash = null;

            if (Properties != null)
            {
                hash = new System.Collections.Hashtable();

                foreach (var i in Properties)
                {
                    // The keys come from a Dictionary and are therefore unique, so Add cannot hit
                    // a duplicate.
                    hash.Add(i.Key, i.Value);
                }
            }

            // Writes null when Properties is null, and the reading constructor turns that back
            // into null.
            info.AddValue("<Properties>k__BackingField", hash, typeof(System.Collections.Hashtable));
        }

        #endregion

        #region Public properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public JalderiaPolicyRuleType RuleType { get; set; }
        public bool IsShared { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ModificationTime { get; set; }
        public object Parameters { get; set; }
        public Dictionary<string, object> Properties { get; set; }

        #endregion
    }
}
