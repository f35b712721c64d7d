/*
 * Models a granular-recovery application virtualization policy for the GRU component. It points at
 * one backup session through three stored ids (storage, catalog and session) and resolves them
 * back through Infrastructure.Storages on read. It also carries virtualization parameters and an
 * ESX VM placement, which is converted to and from the messaging type JalderiaEsxVmLocation. All
 * access is under LockObject, and setters mark the policy dirty and notify after releasing the
 * lock.
 */
using System;
using System.Linq;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;
using Jalderia.Common.GranularRecovery;

namespace Jalderia.Sdk.Directory.Policies {
    public sealed class GranularRecoveryAppVirtualizationPolicy : Policy {
        public GranularRecoveryAppVirtualizationPolicy(Infrastructure infrastructure)
            :
                base (
                    infrastructure,
                    JalderiaPolicyType.GranularRecoveryAppVirtualization, 
                    true)
        {
            // The base constructor takes only the policy type, so the component flag is assigned
            // here afterwards.
            ComponentId = JalderiaComponentFlag.GRU;
        }

        [RaisedProperty]
        public Session Session {
            get {
                lock (LockObject) {
                    Guid storageId, catalogId, sessionId;

                    // The && chain stops at the first lookup that returns false and yields null.
                    // When all three succeed, each First call throws InvalidOperationException if
                    // no storage, catalog or session matches its id, for example a session id
                    // whose session is not in that catalog.
                    return
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.StorageId, out storageId) &&
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.CatalogId, out catalogId) &&
                        GetSingleRuleValue(
                            JalderiaPolicyRuleType.SessionId, out sessionId) ?
                            Infrastructure.Storages
                                .First(s => s.Id == storageId).Catalogs
                                    .First(c => c.Id == catalogId).Sessions
                                        .First(s => s.Id == sessionId) :
                            null;
                }
            }

            set {
                lock (LockObject) {
                    // A session is stored as the ids of its catalog's storage, its catalog and
                    // itself, so the getter can walk the same path back.
                    if (value != null) {
                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.StorageId,
                            value.Catalog.Storage.Id);

                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.CatalogId,
                            value.Catalog.Id);

                        SetSingleRuleValue(
                            JalderiaPolicyRuleType.SessionId,
                            value.Id);
                    } else {
                        // The explicit <object> type argument is needed because a bare null gives
                        // the compiler nothing to infer the rule value type from; all three ids
                        // are cleared together.
                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.StorageId,
                            null);

                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.CatalogId,
                            null);

                        SetSingleRuleValue<object>(
                            JalderiaPolicyRuleType.SessionId,
                            null);
                    }

                    IsDirty = true;
                }

                NotifyPropertyChanged("Session");
            }
        }

        [RaisedProperty]
        public ApplicationVirtualizationParams VirtualizationParams {
            get {
                lock (LockObject) {
                    ApplicationVirtualizationParams val;
                    GetSingleRuleValue(JalderiaPolicyRuleType.ApplicationVirtualizationParams, out val);
                    return val;
                }
            }

            set {
                lock (LockObject) {
                    SetSingleRuleValue(JalderiaPolicyRuleType.ApplicationVirtualizationParams, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged("VirtualizationParams");
            }
        }

        [RaisedProperty]
        public EsxVmLocation EsxVmLocation {
            get {
                lock (LockObject) {
                    JalderiaEsxVmLocation jalderiaVmLocation;

                    // Builds a new EsxVmLocation wrapper on every read when the lookup returns
                    // true, and returns null when it returns false.
                    return GetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineLocation, out jalderiaVmLocation) ?
                        new EsxVmLocation(jalderiaVmLocation) : null;
                }
            }

            set {
                lock (LockObject) {
                    if (value == null) {
                        // Here value is null, so the rule is set to a null typed as EsxVmLocation.
                        SetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineLocation, value);
                    } else {
                        // Maps the SDK object to the messaging type: DiskPaths goes to
                        // diskDatastorePaths and ConfigPath to vmConfigFilesDatastorePath, and the
                        // remaining fields map to their matching names.
                        SetSingleRuleValue(JalderiaPolicyRuleType.VirtualMachineLocation,
                            new JalderiaEsxVmLocation {
                                diskDatastorePaths = value.DiskPaths,
                                hostPath = value.HostPath,
                                resourcePoolPath = value.ResourcePoolPath,
                                targetServer = value.TargetServer,
                                vmConfigFilesDatastorePath = value.ConfigPath,
                                vmFolderPath = value.VmFolderPath
                            });
                    }
                    
                    IsDirty = true;
                }

                NotifyPropertyChanged("EsxVmLocation");
            }
        }
    }
}
