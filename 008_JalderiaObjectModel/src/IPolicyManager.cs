/*
 * Declares remote policy and rule management. Policies link to computers and rules are assigned to
 * policies, and each link can be read from either side through the paired Enum calls; the
 * overloads taking JalderiaPolicyLinkType narrow the result by link kind. Create and update calls
 * take the object by ref, so the implementation can write fields back, and updates return bool.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface IPolicyManager
    {
        #region Policy

        void CreatePolicy( ref Policy policy );
        
        bool UpdatePolicy( ref Policy policy );

        [AllowedRole(Permission.Read)] Policy GetPolicy( Guid policyId );

        void DeletePolicy( Guid policyId );

        // link with Policy_Filter->JalderiaCatalog

        [AllowedRole(Permission.Write)] void LinkPolicy( Guid policyId, Guid computerId );
        
        /// <summary>
        /// LinkPolicy and UnlinkPolicy are the only tagged calls here that need write permission;
        /// the create, update and delete calls carry no AllowedRole tag.
        /// </summary>
        [AllowedRole(Permission.Write)] void UnlinkPolicy( Guid policyId, Guid computerId );

        // retrieve  all policies
        
        [AllowedRole(Permission.Read)] IEnumerable<Policy> EnumPolicies();

        [AllowedRole(Permission.Read)] IEnumerable<JalderiaComputerInfo> EnumPolicyComputers( Guid policyId );

        [AllowedRole(Permission.Read)] IEnumerable<JalderiaComputerInfo> EnumPolicyComputers(Guid policyId, JalderiaPolicyLinkType linkType );


        // retrieve  all polices allowed for object with specified computerId
        
        [AllowedRole(Permission.Read)]  IEnumerable<Policy> EnumComputerPolicies( Guid computerId );

        /// <summary>
        /// This overload adds a link kind filter to the computer-to-policies lookup.
        /// </summary>
        [AllowedRole(Permission.Read)]  IEnumerable<Policy> EnumComputerPolicies( Guid computerId, JalderiaPolicyLinkType linkType );


        #endregion

        #region Policy_Rule

        void CreateRule( ref PolicyRule rule );

        /// <summary>
        /// Creates a rule and takes a policy id in the same call, where the other overload takes
        /// none and AssignRule links a rule later.
        /// </summary>
        void CreateRule( ref PolicyRule rule, Guid policyId );

        bool UpdateRule( ref PolicyRule rule );

        [AllowedRole(Permission.Read)] PolicyRule GetRule( Guid ruleId );

        void DeleteRule( Guid ruleId );

        // link with Policy_Rule

        void AssignRule( Guid ruleId, Guid policyId );

        void UnassignRule( Guid ruleId, Guid policyId );

        [AllowedRole(Permission.Read)] IEnumerable<PolicyRule> EnumSharedRules();

        [AllowedRole(Permission.Read)] IEnumerable<PolicyRule> EnumPolicyRules( Guid policyId );

        [AllowedRole(Permission.Read)] IEnumerable<Policy> EnumRulePolicies( Guid ruleId );

        #endregion

        #region Work with Settings

        // return mask of modules that policy and all its rules require, retrieves filter modules
        
        [AllowedRole(Permission.Read)] JalderiaComponentFlag GetPolicyComponentMask( Guid policyId );

        /// <summary>
        /// Returns timestamps through an out dictionary keyed by Guid, with a bool result.
        /// </summary>
        [AllowedRole(Permission.Read)] bool GetPolicyTimestamp( Guid policyId, out IDictionary<Guid, DateTime> timestamp );

        #endregion

    }
}
