/*
 * Keeps a local list of policy objects in step with the server's policy manager, and guards every
 * change to that list with the inherited Latch lock. Refresh pulls the whole server list and
 * merges it into the local one by id. Add and Remove call the server and update the list.
 * AddInternal and RemoveInternal touch only the local list, without a server call. All of them
 * except Refresh raise collection-changed events, and every path that turns server data into a
 * policy object goes through CreatePolicy, which picks the concrete Policy subtype.
 */
using JalderiaComponentId = Jalderia.Common.JalderiaComponentFlag;
namespace Jalderia.Sdk.Directory
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using Jalderia.Base;
    using Jalderia.Base.Tracing;
    using Jalderia.Common;
    using Jalderia.Sdk.Directory.Policies;

    /// <summary>
    /// Latch and List come from InfrastructureCollection, and each change to List in this class
    /// happens while Latch is held.
    /// </summary>
    public class PolicyCollection : InfrastructureCollection<Policy>
    {
        internal PolicyCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        /// <summary>
        /// Merges the server snapshot by id: known ids keep their existing object and get the new
        /// info, unknown ids get a new object, and local ids absent from the snapshot are dropped.
        /// For example, local {1,2} and server {2,3} leaves 2 updated, 3 created and 1 removed,
        /// with a count of 2. No collection-changed event is raised here, only the trace below.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                List<JalderiaPolicyInfo> policyInfos = Infrastructure.PolicyManager.EnumPolicies();

                foreach (JalderiaPolicyInfo policyInfo in policyInfos)
                {
                    // Both the Any and the First call match on id, so if two local entries shared
                    // an id, only the first would receive the new info.
                    if (List.Any(c => c.Id == policyInfo.id))
                    {
                        List.First(c => c.Id == policyInfo.id).PolicyInfo = policyInfo;
                    }
                    else
                    {
                        // CreatePolicy runs with createByInfo false here, so the policy comes from
                        // a constructor without info, and the info is assigned on the next line.
                        Policy policy = CreatePolicy(policyInfo);
                        policy.PolicyInfo = policyInfo;
                        List.Add(policy);
                    }
                }

                // The stale entries are copied into a separate list first, because removing them
                // while Where is still enumerating List would change the collection under the
                // enumeration.
                List<Policy> existingPolicies = List.Where(
                        el => policyInfos.All(p => p.id != el.Id)).ToList();

                foreach (Policy policy in existingPolicies)
                {
                    List.Remove(policy);
                }

                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "policy collection has been initialized, policy count:{0}",
                    List.Count);
            }
        }

        /// <summary>
        /// Adds specified policy to the collectin and creates it on server.
        /// </summary>
        /// <param name="policy">Policy to add.</param>
        /// <exception cref="InvalidOperationException">Policy has been already added to the collection.</exception>
        public override void Add(Policy policy)
        {
            // The outer catch traces every failure, including the duplicate check below, and then
            // rethrows it unchanged.
            try
            {
                lock (Latch)
                {
                    // The duplicate test uses the list's equality check on the object itself, not
                    // the id match that Refresh uses.
                    if (List.Contains(policy))
                    {
                        throw new InvalidOperationException(
                            String.Format(
                                "policy has been already added to the infrastructure, policy name:{0}, id:{1}",
                                policy.Name,
                                policy.Id));
                    }

                    // The policy is put in the local list before policy.Add() contacts the server;
                    // if that call throws, the policy is taken out of the list again and no Add
                    // notification is raised.
                    List.Add(policy);

                    try
                    {
                        policy.Add();
                    }
                    catch
                    {
                        List.Remove(policy);
                        throw;
                    }
                    // This event is raised while Latch is still held, so handlers run inside the
                    // lock.
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, policy));
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new policy has been added to the infrastructure, policy name:{0}, id:{1}", policy.Name, policy.Id);
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add policy to the infrastructure, policy name:{0}", policy.Name);
                throw;
            }            
        }

        public override void Clear()
        {
            lock (Latch)
            {
                // A snapshot is taken because each Remove call takes its item out of List during
                // the loop. Remove locks Latch again on the same thread, which the lock statement
                // allows.
                foreach (Policy policy in List.ToList())
                {
                    try
                    {
                        Remove(policy);
                    }
                    catch
                    {
                        ; // server might be down
                    }
                }

                // Drops the entries whose server deletion failed. Every successful Remove has
                // already raised its own Remove event, and the Reset below follows them.
                List.Clear();
            }
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes specified policy from the collection and from server.
        /// </summary>
        /// <param name="policy">Policy to remove.</param>
        public override bool Remove(Policy policy)
        {
            try
            {
                // The server deletion runs first, so if it throws, the local list is left as it
                // was and the catch traces and rethrows. The deletion is also sent when the policy
                // is not in the local list, and the method then returns false.
                Infrastructure.PolicyManager.DeletePolicy(policy.Id);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy has been removed from infrastructure, policy name:{0}, id:{1}", policy.Name, policy.Id);            

                bool result;
                // Only the list change is under the lock, so the server call and the event run
                // outside it, except when Clear calls this method while already holding Latch.
                lock (Latch)
                {
                    result = List.Remove(policy);
                }

                if (result)
                {
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, policy));
                }

                return result;
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove policy name:{0}, id:{1}", policy.Name, policy.Id);
                throw;
            }
        }

        /// <summary>
        /// Builds the policy from server info with createByInfo true and adds it locally without
        /// contacting the server. The event is raised after the lock is released, and failures are
        /// traced and rethrown.
        /// </summary>
        internal void AddInternal(JalderiaPolicyInfo policyInfo)
        {
            try
            {
                Policy policy;
                lock (Latch)
                {
                    policy = CreatePolicy(policyInfo, true);
                    List.Add(policy);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new policy has been added to the local collection, policy id:{0}", policy.Id);
                }
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, policy));
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot policy to the local collection, policy id:{0}", policyInfo.id);
                throw;
            }
        }

        /// <summary>
        /// Local-only counterpart to Remove. Unlike the other members, it does not rethrow: any
        /// exception is turned into a false result.
        /// </summary>
        internal bool RemoveInternal(Policy policy)
        {
            try
            {
                bool result;
                lock (Latch)
                {
                    result = List.Remove(policy);
                } 

                if (result)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy has been removed from the local collection, policy name:{0}, id:{1}", policy.Name, policy.Id);
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, policy));
                }                
                else
                {
                    // A policy that was not found is traced at Error level, but the method does
                    // not throw.
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "policy hasn't been removed from the local collection, policy name:{0}, id:{1}", policy.Name, policy.Id);                    
                }
                return result;
            }
            catch (Exception ex)
            {
                // The null test keeps the trace call from failing when there is no policy to name.
                if (policy != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove policy from local collection, id:{0}", policy.Id);
                }
                return false;
            }
        }

        /// <summary>
        /// Picks the Policy subtype from the info's type, component mask and rules. With
        /// createByInfo true, the info goes to the subtype's constructor. With false, a constructor
        /// without info is used and the caller sets PolicyInfo, as Refresh does.
        /// </summary>
        private Policy CreatePolicy(JalderiaPolicyInfo policyInfo, bool createByInfo = false)
        {
            Policy policy;

            // Stays at the enum default when there are no rules or no StorageMaintenanceMode rule
            // with a JalderiaMaintenanceMode parameter, so that case reaches the default branch of
            // the maintenance switch unless the default value is itself one of the listed modes.
            JalderiaMaintenanceMode policyMode = default(JalderiaMaintenanceMode);

            if (policyInfo.Rules != null)
            {
                // Keeps only StorageMaintenanceMode rules whose parameters object is a
                // JalderiaMaintenanceMode, and the first of them wins. Rules
                // [StorageMaintenanceMode(Retention), StorageMaintenanceMode(IntegrityCheck)] give
                // Retention.
                var rules = from rule
                            in policyInfo.Rules
                            where rule.type == JalderiaPolicyRuleType.StorageMaintenanceMode && rule.parameters is JalderiaMaintenanceMode
                            select (JalderiaMaintenanceMode)rule.parameters;

                if (rules.Any())
                    policyMode = rules.First();
            }

            // policyMode is read only in the StorageMaintenance case; every other case ignores it.
            switch (policyInfo.type)
            {
                case JalderiaPolicyType.ReverseIncremental:
                    // Both the mask and the Esx flag are widened to long, and any shared bit sends
                    // the policy to the ESX class. A mask without the Esx bit goes to the physical
                    // class.
                    if (((long)policyInfo.componentMask & (long)JalderiaComponentId.Esx) > 0)
                    {
                        if (createByInfo)
                        {
                            policy = new EsxRecoveryPolicy(Infrastructure, policyInfo);
                            // This break leaves the outer switch at once, so the constructor
                            // without info below runs only when createByInfo is false.
                            break;
                        }
                        policy = new EsxRecoveryPolicy(Infrastructure);
                    }
                    else
                    {
                        if (createByInfo)
                        {
                            policy = new PhysicalRecoveryPolicy(Infrastructure, policyInfo);
                            break;
                        }
                        policy = new PhysicalRecoveryPolicy(Infrastructure);
                    }
                    break;
                case JalderiaPolicyType.Incremental:
                    // The Esx bit is tested before the cluster rule, so an Incremental policy with
                    // the Esx bit and a FsClusterProtection rule still becomes an EsxBackupPolicy.
                    if (((long)policyInfo.componentMask & (long)JalderiaComponentId.Esx) > 0)
                    {
                        if (createByInfo)
                        {
                            policy = new EsxBackupPolicy(Infrastructure, policyInfo);
                        }
                        else
                        {
                            policy = new EsxBackupPolicy(Infrastructure);
                        }
                    }
                    else if (policyInfo.Rules != null && policyInfo.Rules.Any(rule => rule.type == JalderiaPolicyRuleType.FsClusterProtection))
                    {
                        // This branch always uses the parameterless constructor; when createByInfo
                        // is true the info is assigned afterwards.
                        policy = new HyperVClusterBackupPolicy(Infrastructure);
                        if (createByInfo)
                        {
                            policy.PolicyInfo = policyInfo;
                        }
                    }
                    else
                    {
                        if (createByInfo)
                        {
                            policy = new PhysicalBackupPolicy(Infrastructure, policyInfo);
                        }
                        else
                        {
                            policy = new PhysicalBackupPolicy(Infrastructure);
                        }
                    }
                    break;
                case JalderiaPolicyType.Core:
                    if (createByInfo)
                    {
                        policy = new InstallationPolicy(Infrastructure, policyInfo);
                    }
                    else
                    {
                        policy = new InstallationPolicy(Infrastructure);
                    }                    
                    break;
                case JalderiaPolicyType.StorageMaintenance:
                    // For example, a StorageMaintenance info whose first matching rule carries
                    // DeleteOldBackup becomes a StorageDeleteMarkedSessionsPolicy.
                    switch (policyMode)
                    {
                        case JalderiaMaintenanceMode.IntegrityCheck:
                            if (createByInfo)
                            {
                                policy = new StorageIntegrityCheckPolicy(Infrastructure, policyInfo);
                            }
                            else
                            {
                                policy = new StorageIntegrityCheckPolicy(Infrastructure);
                            }
                            break;
                        case JalderiaMaintenanceMode.Retention:
                            if (createByInfo)
                            {
                                policy = new StorageRetentionPolicy(Infrastructure, policyInfo);
                            }
                            else
                            {
                                policy = new StorageRetentionPolicy(Infrastructure);
                            }                            
                            break;
                        case JalderiaMaintenanceMode.DeleteOldBackup:
                            if (createByInfo)
                            {
                                policy = new StorageDeleteMarkedSessionsPolicy(Infrastructure, policyInfo);
                            }
                            else
                            {
                                policy = new StorageDeleteMarkedSessionsPolicy(Infrastructure);
                            }                            
                            break;
                        // Maintenance modes not listed above fall back to the base Policy class,
                        // built with the same two constructors as the outer default case.
                        default:
                            if (createByInfo)
                            {
                                policy = new Policy(Infrastructure, policyInfo.type, policyInfo);
                            }
                            else
                            {
                                policy = new Policy(Infrastructure, policyInfo.type, true);
                            }
                            
                            break;
                    }
                    break;
                case JalderiaPolicyType.Archiving:
                    if (createByInfo)
                    {
                        policy = new EmulationPolicy(Infrastructure, policyInfo);
                    }
                    else
                    {
                        policy = new EmulationPolicy(Infrastructure);
                    }
                    break;
                case JalderiaPolicyType.ArchiveMaintenance:
                    if (createByInfo)
                    {
                        policy = new StorageArchivingPolicy(Infrastructure, policyInfo);
                    }
                    else
                    {
                        policy = new StorageArchivingPolicy(Infrastructure);
                    }                    
                    break;
                case JalderiaPolicyType.DatabaseMaintenance:
                    if (createByInfo)
                    {
                        policy = new DataBaseMaintenancePolicy(Infrastructure, policyInfo);
                    }
                    else
                    {
                        policy = new DataBaseMaintenancePolicy(Infrastructure);
                    }                   
                    break;
                case JalderiaPolicyType.ConfigurationSynchronization:
                    if (createByInfo)
                    {
                        policy = new EsxAgentConfigurationPolicy(Infrastructure, policyInfo);
                    }
                    else
                    {
                        policy = new EsxAgentConfigurationPolicy(Infrastructure);
                    }                    
                    break;
                // Policy types without a dedicated subclass become the base Policy class carrying
                // the raw type, either with the info or with a constructor that takes true as its
                // third argument.
                default:
                    if (createByInfo)
                    {
                        policy = new Policy(Infrastructure, policyInfo.type, policyInfo);
                    }
                    else
                    {
                        policy = new Policy(Infrastructure, policyInfo.type, true);
                    }
                    break;
            }
            return policy;
        }
    }
}
