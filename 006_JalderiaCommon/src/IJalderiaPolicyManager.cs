/*
 * Declares a remotely shared contract for policies and their rules. It covers creating, updating,
 * reading and deleting each, linking policies to computers, assigning rules to policies, and
 * listing those relations from either side. Create, update and get calls take the info by ref, so
 * the implementation can write values back into the caller's copy. Most members carry an
 * AllowedRole attribute: ReadOnly on the events, getters and enumerations, and BackupRestore on
 * the attributed changes. Two events report changes to policies and to rules.
 */
using System;
using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaPolicyManager
    {
        #region Common

        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ChangedEventArgs<JalderiaPolicyInfo>> PolicyChanged;

        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ChangedEventArgs<JalderiaPolicyRuleInfo>> PolicyRuleChanged;

        #endregion //Common

        #region Policies

        [AllowedRole(Permission.BackupRestore)]
        void CreatePolicy(ref JalderiaPolicyInfo policyInfo);

        /// <summary>
        /// Unlike CreatePolicy, this combined policy-and-rules form carries no AllowedRole
        /// attribute; the same holds for UpdatePolicyAndRules.
        /// </summary>
        void CreatePolicyAndRules(ref JalderiaPolicyInfo policyInfo);

        [AllowedRole(Permission.BackupRestore)]
        bool UpdatePolicy(ref JalderiaPolicyInfo policyInfo);

        bool UpdatePolicyAndRules(ref JalderiaPolicyInfo policyInfo);

        //policy selected by own policyinfo.id
        [AllowedRole(Permission.ReadOnly)]
        bool GetPolicy(ref JalderiaPolicyInfo policyInfo);

        [AllowedRole(Permission.BackupRestore)]
        void DeletePolicy(Guid policyId);

        /// <summary>
        /// Besides being obsolete, SubmitPolicy has no AllowedRole attribute, and its extra
        /// argument is typed only as object.
        /// </summary>
        [Obsolete]
        void SubmitPolicy(Guid policyId, object parameter);

        /// <summary>
        /// Relates a policy to a computer by their ids. EnumPolicyComputers and
        /// EnumComputerPolicies query policy-computer pairs from either side, and one overload of
        /// each also takes a JalderiaPolicyLinkType.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void LinkPolicy(Guid policyId, Guid computerId);

        [AllowedRole(Permission.BackupRestore)]
        void UnlinkPolicy(Guid policyId, Guid computerId);

        #endregion //Policies

        #region Rules

        [AllowedRole(Permission.BackupRestore)]
        void CreateRule(ref JalderiaPolicyRuleInfo rule);

        /// <summary>
        /// Besides the rule, this overload takes a policy id, which the form above does not.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void CreateRule(ref JalderiaPolicyRuleInfo rule, Guid policyId);

        [AllowedRole(Permission.BackupRestore)]
        bool UpdateRule(ref JalderiaPolicyRuleInfo rule);

        [AllowedRole(Permission.ReadOnly)]
        bool GetRule(ref JalderiaPolicyRuleInfo rule);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteRule(Guid ruleId);

        /// <summary>
        /// Pairs a rule with a policy by their ids. EnumPolicyRules and EnumRulePolicies list these
        /// pairings from the policy side and from the rule side.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void AssignRule(Guid ruleId, Guid policyId);

        [AllowedRole(Permission.BackupRestore)]
        void UnassignRule(Guid ruleId, Guid policyId);

        #endregion //Rules

        #region Common Collections

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaComputerInfo> EnumPolicyComputers(Guid policyId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaComputerInfo> EnumPolicyComputers(Guid policyId, JalderiaPolicyLinkType linkType);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyInfo> EnumComputerPolicies(Guid computerId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyInfo> EnumComputerPolicies(Guid computerId, JalderiaPolicyLinkType linkType);

        #endregion //Common Collections

        #region Policies Collections

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyInfo> EnumPolicies();

        /// <summary>
        /// Filtering and ordering criteria arrive as two plain strings.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyInfo> EnumPolicies(String filters, String orders);

        #endregion //Policies Collections

        #region Rules Collections

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyRuleInfo> EnumSharedRules();

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyRuleInfo> EnumSharedRules(String filters, String orders);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyRuleInfo> EnumPolicyRules(Guid policyId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPolicyInfo> EnumRulePolicies(Guid ruleId);

        #endregion //Rules Collections

        #region Common Getters

        /// <summary>
        /// Returns a JalderiaComponentFlag for one policy, the same type as componentMask in
        /// JalderiaActivationEventRule.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        JalderiaComponentFlag GetPolicyComponentMask(Guid policyId);
        
        #endregion //Common Getters
    }
}
