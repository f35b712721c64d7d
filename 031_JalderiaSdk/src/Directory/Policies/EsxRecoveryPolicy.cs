/*
 * Restore policy for ESX virtual machines that stores each setting as a single policy rule. It
 * builds on the catalog, storage and session handling in RecoveryPolicy. Nothing here is cached:
 * each getter reads its rule again, and most setters write the rule, set IsDirty and raise a
 * change notification once the lock is released. The Volumes property goes through
 * ToVirtualVolumeRecovery and FromVirtualVolumeRecovery, which encode the volumes and their
 * destination mappings as a tree of search filters inside a MetaItemSelection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class EsxRecoveryPolicy : RecoveryPolicy
    {
        /// <summary>
        /// Field id of a filter that names a source volume with no destination mapping.
        /// </summary>
        private const long EsxInternVolumeId = 1201L;
        /// <summary>
        /// Field id of a filter whose value is the source volume and whose child filters list that
        /// volume's destination volumes.
        /// </summary>
        private const long EsxInternVolumeMapId = 1202L;

        static EsxRecoveryPolicy()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EsxRecoveryPolicy));
        }

        public EsxRecoveryPolicy(Infrastructure infrastructure)
            : base(infrastructure)
        {
            ComponentId = JalderiaComponentFlag.HyperV;
        }

        internal EsxRecoveryPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info)
            : this(infrastructure)
        {
            PolicyInfo = info;
        }

        [RaisedProperty]
        public Session BackupSession
        {
            get
            {
                lock (SynchronizerObject)
                {
                    Guid sessionId;
                    // Only the session id is stored. The getter scans every session of every
                    // catalog of every storage in the infrastructure and returns the first one
                    // with that id, or null when none matches or no id is stored.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXBackupLocationSession, out sessionId))
                        foreach (var storage in Infrastructure.Storages)
                            foreach (var catalog in storage.Catalogs)
                                foreach (var session in catalog.Sessions)
                                    if (session.Id == sessionId)
                                        return session;
                    return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // Stores the session id only, and the getter resolves it again on each read.
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXBackupLocationSession, value.Id);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"BackupSession");
            }
        }

        [RaisedProperty]
        public EsxVmLocation EsxVmLocation
        {
            get
            {
                JalderiaEsxVmLocation rawValue;
                // A new EsxVmLocation is built from the raw rule value on every read. Setting
                // properties on the returned object does not change the rule until the object is
                // assigned back.
                if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXVirtualHardwareLocation, out rawValue))
                {
                    return new EsxVmLocation(rawValue);
                }
                return null;
            }

            set
            {
                // A null location is written through the generic overload. Otherwise each field is
                // copied into a new JalderiaEsxVmLocation.
                if (value == null)
                {
                    SetSingleRuleValue<EsxVmLocation>(JalderiaPolicyRuleType.jalderiaESXVirtualHardwareLocation, value);
                }
                else
                {
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXVirtualHardwareLocation,
                                       new JalderiaEsxVmLocation()
                                           {
                                               diskDatastorePaths = value.DiskPaths,
                                               hostPath = value.HostPath,
                                               resourcePoolPath = value.ResourcePoolPath,
                                               targetServer = value.TargetServer,
                                               vmConfigFilesDatastorePath = value.ConfigPath,
                                               vmFolderPath = value.VmFolderPath,
                                           });
                }
                IsDirty = true;
                NotifyPropertyChanged(@"EsxVmLocation");
            }
        }

        [RaisedProperty]
        public string EsxHostAddress
        {
            get
            {
                lock (SynchronizerObject)
                {
                    EsxConfigurationProtectionRule rule;
                    // The host address is kept inside an EsxConfigurationProtectionRule, and the
                    // setter fills in only that one field.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxConfigProtectionRule, out rule))
                        return rule.EsxHostAddress;
                    return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    if (value == null)
                        SetSingleRuleValue<string>(JalderiaPolicyRuleType.jalderiaEsxConfigProtectionRule, value);
                    else
                    {
                        SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxConfigProtectionRule,
                            new EsxConfigurationProtectionRule()
                                {
                                    EsxHostAddress = value,
                              });
                    }
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"EsxHostAddress");
            }
        }

        [RaisedProperty]
        public VirtualVolumeRecovery[] Volumes
        {
            get
            {
                lock (SynchronizerObject)
                {
                    MetaItemSelection selection;
                    // The found flag is ignored, and whatever selection comes back is decoded by
                    // ToVirtualVolumeRecovery. That method returns null for a missing selection or
                    // an empty filter list.
                    GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaMachineVolumesProtectionRule, out selection);
                    return ToVirtualVolumeRecovery(selection);
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // A null or empty array is encoded as a null selection.
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaMachineVolumesProtectionRule, FromVirtualVolumeRecovery(value));
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"Volumes");
            }
        }

        [RaisedProperty]
        public string AdvancedTransportModes
        {
            get
            {
                lock (SynchronizerObject)
                {
                    string modes;
                    // The found flag is ignored, so whatever string GetSingleRuleValue passes back
                    // is returned, whether or not the rule exists.
                    GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxTransport, out modes);  
                    return modes;
                }
            }

            set
            {
                SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxTransport, value);
                IsDirty = true;

                NotifyPropertyChanged(@"AdvancedTransportModes");
            }
        }

        [RaisedProperty]
        public bool? IsScrubbedVirtualDisk
        {
            get
            {
                lock (SynchronizerObject)
                {
                    bool value;
                    // The getter has three states: null when no scrubbing rule exists, otherwise
                    // the stored flag.
                    if (GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxScrubbing, out value))
                        return value;
                    return null;
                }
            }

            set
            {
                lock (SynchronizerObject)
                {
                    // The nullable value is passed as it is, so null is written as the rule value
                    // rather than turned into false.
                    SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaEsxScrubbing, value);
                    IsDirty = true;
                }

                NotifyPropertyChanged(@"IsScrubbedVirtualDisk");
            }
        }

        [RaisedProperty]
        public string VirtualMachineName
        {
            get
            {
                lock (SynchronizerObject)
                {
                    string name;
                    GetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXVirtualHardwareLocationName, out name);
                    return name;
                }
            }

            set
            {
                SetSingleRuleValue(JalderiaPolicyRuleType.jalderiaESXVirtualHardwareLocationName, value);
                IsDirty = true;

                NotifyPropertyChanged(@"VirtualMachineName");
            }
        }

        /// <summary>
        /// Decodes the filter tree written by FromVirtualVolumeRecovery. For example, children
        /// {1201, "C:"} and {1202, "D:", children "E:", "F:"} give two entries: C: with no
        /// destinations, and D: mapped to E: and F:.
        /// </summary>
        internal VirtualVolumeRecovery[] ToVirtualVolumeRecovery(MetaItemSelection selection)
        {
            // A null selection, a null filter list and an empty one all yield null rather than an
            // empty array.
            if (selection == null || selection.filter.filters == null || !selection.filter.filters.Any())
                return null;

            var result = new List<VirtualVolumeRecovery>();
            foreach (var filter in selection.filter.filters)
            {
                if (filter.fieldId == EsxInternVolumeId)
                {
                    result.Add(new VirtualVolumeRecovery((string)filter.value));
                }
                else if (filter.fieldId == EsxInternVolumeMapId)
                {
                    var destinationVolumeList = new List<string>();
                    foreach (var dest in filter.filters)
                    {
                        // Each child filter adds its value as one destination, in stored order,
                        // and the child field ids are not checked.
                        destinationVolumeList.Add((string)dest.value);
                    }
                    result.Add(new VirtualVolumeRecovery((string)filter.value)
                               {
                                   DestinationVolumes = destinationVolumeList.ToArray()
                               });
                }
                else
                {
                    // Filters with any other field id are traced as warnings and dropped, so the
                    // result can be shorter than the stored list.
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "There is filter with incorrect field {0} at VolumeProtection rule. Ignore it.", filter.fieldId);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Encodes volumes for the machine volumes rule and returns null for a null or empty array.
        /// </summary>
        internal MetaItemSelection FromVirtualVolumeRecovery(VirtualVolumeRecovery[] volumes)
        {
            if (volumes == null || !volumes.Any())
                return null;

            var volumesFilters = new List<SearchFilter>();
            foreach (var volume in volumes)
            {
                SearchFilter volumeFilter;
                // A volume without destinations, or with any empty-string destination, is stored
                // as a plain 1201 filter and all of its destinations are dropped. For example,
                // destinations {"E:", ""} lose E: as well.
                if (volume.DestinationVolumes == null || !volume.DestinationVolumes.Any() || volume.DestinationVolumes.Any(el => el == string.Empty))
                {
                    volumeFilter = new SearchFilter
                                        {
                                            fieldId = EsxInternVolumeId,
                                            filterOperator = SearchFilterOperator.Equal,
                                            value = volume.SourceVolume
                                        };
                }
                else
                {
                    var mapVolumesFilters = new List<SearchFilter>();
                    foreach (var dest in volume.DestinationVolumes)
                    {
                        // Child filters carry field id 0, and only their values are read back.
                        mapVolumesFilters.Add(new SearchFilter(0, SearchFilterOperator.Equal, dest));
                    }
                    volumeFilter = new SearchFilter
                                        {
                                            fieldId = EsxInternVolumeMapId,
                                            filterOperator = SearchFilterOperator.Equal,
                                            value = volume.SourceVolume,
                                            filters = mapVolumesFilters.ToArray()
                                        };
                }
                volumesFilters.Add(volumeFilter);
            }

            // All volume filters are joined under one And junction as the selection's top filter.
            // That top filter's list is what ToVirtualVolumeRecovery iterates.
            var selection = new MetaItemSelection
                                {
                                    filter = new SearchFilter(volumesFilters.ToArray(), JunctionOperator.And)
                                };
            return selection;
        }
    }
}
