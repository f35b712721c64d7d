/*
 * Serializable description of a policy: identity, type, flags, timestamps, its rules, target
 * computers and extra properties. Two static caches keyed by policy type hold values read by
 * reflection from JalderiaPolicyType members, task options from JalderiaPolicyTaskOptionsAttribute
 * and component masks from JalderiaComponentMaskAttribute.GetPolicyComponentMask, so each
 * attribute lookup is normally done once per type and later calls read the cache.
 * CalculateModificationTime combines the policy's own timestamp with those of its rules.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaPolicyInfo
    {
        /// <summary>
        /// Thread-safe cache for GetPolicyTaskOptions; two threads that miss at the same time may
        /// both compute the value, and TryAdd keeps whichever is stored first.
        /// </summary>
        static ConcurrentDictionary<JalderiaPolicyType, JalderiaPolicyTaskOptions> policyTaskOptionsDictionary = new ConcurrentDictionary<JalderiaPolicyType, JalderiaPolicyTaskOptions>();
        /// <summary>
        /// A plain Dictionary read and written under a lock on itself in GetPolicyComponentMask.
        /// </summary>
        static Dictionary<JalderiaPolicyType, JalderiaComponentFlag> policyComponentMaskDictionary = new Dictionary<JalderiaPolicyType, JalderiaComponentFlag>();

        public Guid id;
        public String name;
        public JalderiaPolicyType type;
        public bool disable;
        public bool oneshot;
        public JalderiaComponentFlag componentMask;
        public DateTime creationTime;
        public DateTime modificationTime;
        public String description;

        public IEnumerable<JalderiaPolicyRuleInfo> Rules;
        public IEnumerable<Guid> Computers;
        public string helpdeskTag;
        public Dictionary<String, Object> Properties;
        public Int32? Status;
        public DateTime? FinishTime;
        public Boolean IsJob;

        /// <summary>
        /// Members are matched by name against policyType.ToString(); with no attribute or no
        /// matching name the result is None, and that None is cached like any other result.
        /// </summary>
        public static JalderiaPolicyTaskOptions GetPolicyTaskOptions( JalderiaPolicyType policyType )
        {
            if (JalderiaPolicyInfo.policyTaskOptionsDictionary.ContainsKey(policyType))
                return JalderiaPolicyInfo.policyTaskOptionsDictionary[policyType];

            MemberInfo[] tt = ReflectionHelper.GetEnumMembers(typeof(JalderiaPolicyType));
            JalderiaPolicyTaskOptions result = JalderiaPolicyTaskOptions.None;
            // A value that is not a single named member has a string form that matches no member
            // name, so it yields None.
            String s = policyType.ToString();
            foreach (MemberInfo fi in tt)
            {
                if (String.Compare(fi.Name, s) == 0)
                {
                    Object[] oa = fi.GetCustomAttributes(typeof(JalderiaPolicyTaskOptionsAttribute), false);
                    foreach (Object o in oa)
                    {
                        if (o != null)
                        {
                            JalderiaPolicyTaskOptionsAttribute attr = o as JalderiaPolicyTaskOptionsAttribute;
                            if (attr != null)
                            {
                                result = attr.TaskOptions;
                            }
                        }
                    }
                }
            }

            policyTaskOptionsDictionary.TryAdd(policyType, result);

            return result;
        }

        /// <summary>
        /// Returns the latest of the policy's own modificationTime and each rule's
        /// modificationTime; with no rules it is the policy's own time.
        /// </summary>
        public DateTime CalculateModificationTime()
        {
            DateTime maxModificationTime = modificationTime;

            foreach( JalderiaPolicyRuleInfo ruleInfo in Rules )
            {
                if( ruleInfo.modificationTime > maxModificationTime )
                    maxModificationTime = ruleInfo.modificationTime;
            }

            return maxModificationTime;
        }

        /// <summary>
        /// Unlike the task options cache, this one is a plain Dictionary under a lock, so the check
        /// and the store happen together and each type is computed once; an Unknown result is
        /// cached as well.
        /// </summary>
        public static JalderiaComponentFlag GetPolicyComponentMask( JalderiaPolicyType policyType )
        {
            lock (policyComponentMaskDictionary)
            {
                if (!policyComponentMaskDictionary.ContainsKey(policyType))
                {
                    policyComponentMaskDictionary[policyType] = JalderiaComponentMaskAttribute.GetPolicyComponentMask(policyType);
                }

                return policyComponentMaskDictionary[policyType];
            }
        }

        public override String ToString()
        {
            // The fourth value printed is the disable flag; Rules, Computers, Properties, Status
            // and FinishTime are not included.
            return String.Format("Jalderia policy info: \nGuid: {0} \nName: {1} \nType: {2} \nActivities for the policy: {3} \nOneShot: {4} \nComponentMask: {5} \nCreationTime: {6} \nModificationTime: {7} \nDescription: {8} \nHelpDeskTag: {9} \nIsJob: {10}", 
                id, name, type, disable, oneshot, componentMask, creationTime, modificationTime, description, helpdeskTag, IsJob);
        }
    }
}
