/*
 * Configures a Hyper-V cluster backup policy: which meta items are selected, which cluster is
 * targeted, which computers collect advanced VSS requester logs, and the cluster backup strategy.
 * All of this is held as rules in the inherited rule list and accessed under SyncObj. The
 * constructor binds the policy to the HYPERV component and adds a SELECTION rule. It also writes
 * an explicit AllNodes strategy, so a new policy starts dirty. Unlike the BackupPolicy properties,
 * these setters mark the policy dirty but raise no property-changed notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Validator for HyperVCluster backup policy
    /// </summary>
    public class HyperVClusterBackupPolicy : BackupPolicy
    {
        /// <summary>
        /// Runs once, before the type is first used, to register its members with
        /// InfrastructureObservableObject.
        /// </summary>
        static HyperVClusterBackupPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(HyperVClusterBackupPolicy));
        }

        /// <summary>
        /// Create HyperVBackupPolicy
        /// </summary>
        /// <param name="infrastructure">Server to create policy on</param>
        public HyperVClusterBackupPolicy(Infrastructure infrastructure)
            : base(infrastructure)
        {
            ComponentId = JalderiaComponentFlag.HYPERV;
            // Copies the policy's Name as it is at construction time into the new rule.
            Rules.Add(new PolicyRule(Infrastructure, JalderiaPolicyRuleType.SELECTION) { Name = Name });
            // Goes through the setter, so the policy holds a CLUSTER_BACKUP_STRATEGY rule from the
            // start.
            BackupStrategy = ClusterBackupStrategy.AllNodes;
        }

        /// <summary>
        /// List of selected items for backup in policy
        /// </summary>
        public IEnumerable<MetaItemSelection<HyperVMetaItemFields>> Selection
        {
            get
            {
                lock (SyncObj)
                {
                    // Null here means the selection rule is absent, and the property returns null
                    // in that case.
                    var rawSelection = base.GetMultipleRuleRawValues<MetaItemSelection>(JalderiaPolicyRuleType.META_ITEM_SELECTION);
                    if (rawSelection == null)
                        return null;

                    // Select is deferred, so each raw item is wrapped only when the caller
                    // enumerates, after SyncObj has been released.
                    return rawSelection.Select(s => new MetaItemSelection<HyperVMetaItemFields>(s));
                }
            }
            set
            {
                lock (SyncObj)
                {
                    // Null or an empty sequence clears the selection. Otherwise the underlying
                    // selections are stored. The two calls differ only in the value and the final
                    // flag.
                    if (value == null || !value.Any())
                        SetMultipleRuleRawValues<IEnumerable<MetaItemSelection<HyperVMetaItemFields>>>(JalderiaPolicyRuleType.META_ITEM_SELECTION, null, true);
                    else
                        base.SetMultipleRuleRawValues(JalderiaPolicyRuleType.META_ITEM_SELECTION, value.Select(s => s.JalderiaMetaItemSelection), false);

                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Get or set cluster name for backup.
        /// </summary>
        public string ClusterName
        {
            get
            {
                lock (SyncObj)
                {
                    string clusterName = null;
                    // Only the first CLUSTER rule counts. A rule whose Parameters is not a
                    // SearchFilter yields null.
                    var rule = Rules.FirstOrDefault(r => r.RuleType == JalderiaPolicyRuleType.CLUSTER);
                    if (rule != null)
                    {
                        if (rule.Parameters is SearchFilter)
                            clusterName = ((SearchFilter)rule.Parameters).value.ToString();
                    }
                    return clusterName;
                }
            }
            set
            {
                lock (SyncObj)
                {
                    // Any existing CLUSTER rule is removed first, so at most one remains. A null
                    // value therefore just clears the cluster.
                    PolicyRule rule = Rules.FirstOrDefault(r => r.RuleType == JalderiaPolicyRuleType.CLUSTER);
                    if (rule != null)
                        Rules.Remove(rule);

                    if (value != null)
                    {
                        // Builds an Equal search filter on field 26 with the cluster name as its
                        // value.
                        rule = new PolicyRule(Infrastructure, JalderiaPolicyRuleType.CLUSTER) { Name = Name, Parameters = new SearchFilter(26, SearchFilterOperator.Equal, value) };
                        Rules.Add(rule);
                    }
                    
                    IsDirty = true;
                }
            }

        }

        /// <summary>
        /// List of computers for advanced Vss Requester Log collection.
        /// </summary>
        public IEnumerable<Computer> AdvancedVssRequesterLog
        {
            get
            {
                lock (SyncObj)
                {
                    IEnumerable<Computer> computers = null;
                    Guid[] computerIds;
                    // The query is deferred: each id is resolved against Infrastructure.Computers
                    // when the caller enumerates, outside the lock. Ids with no matching computer
                    // are dropped. The property returns null when the rule is absent.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.ADVANCED_VSS_REQUESTER_LOGS_COLLECTION, out computerIds))
                    {
                        computers = from id in computerIds
                                    select Infrastructure.Computers.FirstOrDefault(c => c.Id == id) into c
                                    where c != null
                                    select c;
                    }
                    return computers;
                }
            }
            set
            {
                lock (SyncObj)
                {
                    // Only the computers' Ids are stored.
                    SetSingleRuleValue(JalderiaPolicyRuleType.ADVANCED_VSS_REQUESTER_LOGS_COLLECTION, value.Select(c => c.Id));
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Cluster backup strategy.
        /// </summary>
        public ClusterBackupStrategy BackupStrategy
        {
            get
            {
                lock (SyncObj)
                {
                    ClusterBackupStrategy strategy = ClusterBackupStrategy.AllNodes;
                    GetSingleRuleValue(JalderiaPolicyRuleType.CLUSTER_BACKUP_STRATEGY, out strategy);
                    return strategy;
                }
            }
            set
            {
                lock (SyncObj)
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.CLUSTER_BACKUP_STRATEGY, value);
                    IsDirty = true;
                }
            }
        }
    }
}
