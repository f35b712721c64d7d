/*
 * Marks enum fields with the agent application types they work with, and reads that list back for
 * a policy rule type by reflecting on the enum member.
 */
using System;
using System.Reflection;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field)]
    public class JalderiaCompatibleAgentApplicationsAttribute : Attribute
    {
        private JalderiaAgentApplicationType[] compatibleApplications;

        public JalderiaCompatibleAgentApplicationsAttribute(params JalderiaAgentApplicationType[] compatibleApplications)
        {
            this.compatibleApplications = compatibleApplications;
        }

        /// <summary>
        /// Returns null both when no member is found for ruleType and when the member has no such
        /// attribute; otherwise it returns the same array instance that was passed to the
        /// constructor.
        /// </summary>
        public static JalderiaAgentApplicationType[] GetCompatibleApplications(JalderiaPolicyRuleType ruleType)
        {
            var members = ReflectionHelper.GetEnumMember(ruleType);

            if (members.Length == 0)
                return null;

            var attr = Attribute.GetCustomAttribute(members[0],
                                                    typeof(JalderiaCompatibleAgentApplicationsAttribute))
                           as JalderiaCompatibleAgentApplicationsAttribute;

            if (attr != null)
                return attr.compatibleApplications;

            return null;
        }
    }
}
