using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.FileSystem;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>ESX backup policy.</summary>
	public class EsxBackupPolicy : BackupPolicy
	{
		/// <summary>
		/// Cached projection of the selected-VM rules; built lazily on first read and cleared by
		/// Refresh, Update and Add so the next read rebuilds it from the rules.
		/// </summary>
		private IEnumerable<EsxVmProtection> esxVmProtection;
		/// <summary>
		/// Cached volume collection; rebuilt lazily from the disk selection rule and cleared after
		/// Refresh, a successful Update, and Add.
		/// </summary>
		private PolicyVolumeCollection volumes;

		static EsxBackupPolicy()
		{
			// Registers this type's [RaisedProperty] members once per type, before any instance
			// exists.
			AddRaisedProperties(typeof(EsxBackupPolicy));
		}

		/// <summary>Initializes a new instance of the <see cref="EsxBackupPolicy"/> class.</summary>
		/// <param name="infrastructure">The infrastructure.</param>
		public EsxBackupPolicy(Infrastructure infrastructure) : base(infrastructure)
		{
			// Every ESX policy, including derived ones, is tagged with the ESX agent component.
			ComponentId = JalderiaComponentFlag.ESXAgent;
		}

		/// <summary>Initializes a new instance of the <see cref="EsxBackupPolicy"/> class.</summary>
		/// <param name="infrastructure">The infrastructure.</param>
		/// <param name="info">Internal policy info.</param>
		internal EsxBackupPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info) : this(infrastructure)
		{
			PolicyInfo = info;
		}

		/// <summary>Gets or sets the ESX virtual networks.</summary>
		/// <value>The ESX virtual networks.</value>
		[RaisedProperty]
		public IEnumerable<string> EsxVirtualNetworks
		{
			get
			{
				lock (RPolicyLatch)
				{
					string[] networks;
					GetSingleRuleValue(JalderiaPolicyRuleType.EsxVirtualNetworkAgentTransport, out networks);
					return networks;
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.EsxVirtualNetworkAgentTransport, value);
					IsDirty = true;
				}
				NotifyPropertyChanged("EsxVirtualNetworks");
			}
		}

		/// <summary>Gets or sets the ESX VM protection.</summary>
		/// <value>The ESX VM protection.</value>
		[RaisedProperty]
		public IEnumerable<EsxVmProtection> EsxVmProtection
		{
			get
			{
				if (esxVmProtection == null)
				{
					lock (RPolicyLatch)
					{
						// The projection is materialized once, so every enumeration of the cached
						// sequence returns the same EsxVmProtection objects and their IsDirty flags.
						esxVmProtection = GetMultipleRuleRawValues<EsxVmProtectionRule>(JalderiaPolicyRuleType.EsxSelectedVmToProtect)
							.Select(Policies.EsxVmProtection.FromEsxVmProtectionRule).ToList();
					}
				}
				return esxVmProtection;
			}
			set
			{
				lock (RPolicyLatch)
				{
					// The rules are written before the cache is replaced, so a failing conversion
					// leaves the old cache in place.
					SetMultipleRuleRawValues(JalderiaPolicyRuleType.EsxSelectedVmToProtect, value.Select(v => v.ToEsxVmProtectionRule()), false);
					esxVmProtection = value;
					IsDirty = true;
				}
				NotifyPropertyChanged("EsxVmProtection");
			}
		}

		/// <summary>Gets or sets the ESX host addresses.</summary>
		/// <value>The ESX host addresses.</value>
		[RaisedProperty]
		public IEnumerable<string> EsxHostAddresses
		{
			get
			{
				lock (RPolicyLatch)
				{
					// Null, not an empty sequence, means no configuration protection rule exists;
					// an empty list and null are written differently by the setter.
					return GetRuleExistence(JalderiaPolicyRuleType.EsxConfigurationProtectionRule)
						? GetMultipleRuleRawValues<EsxConfigurationProtectionRule>(JalderiaPolicyRuleType.EsxConfigurationProtectionRule)
							.Select(r => r.EsxHostAddress)
						: null;
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					if (value == null)
					{
						// Null is passed straight through with the final flag true, unlike the
						// list case below, which passes false.
						SetMultipleRuleRawValues(JalderiaPolicyRuleType.EsxConfigurationProtectionRule, value, true);
					}
					else
					{
						var rules = new List<EsxConfigurationProtectionRule>();
						foreach (var esxHostAddress in value)
						{
							rules.Add(new EsxConfigurationProtectionRule {EsxHostAddress = esxHostAddress});
						}
						SetMultipleRuleRawValues(JalderiaPolicyRuleType.EsxConfigurationProtectionRule, rules, false);
					}
					IsDirty = true;
				}
				NotifyPropertyChanged("EsxHostAddresses");
			}
		}

		/// <summary>Gets the volumes.</summary>
		/// <value>The volumes.</value>
		[RaisedProperty]
		public PolicyVolumeCollection Volumes
		{
			get
			{
				if (volumes == null)
				{
					MetaItemSelection volumeProtectionRule;
					GetSingleRuleValue(JalderiaPolicyRuleType.DiskSelection, out volumeProtectionRule);
					// The disk selection rule may be absent; FromVolumeProtectionRule then returns
					// null and the collection is built from null.
					volumes = new PolicyVolumeCollection(FromVolumeProtectionRule(volumeProtectionRule));
				}
				return volumes;
			}
			set
			{
				lock (RPolicyLatch)
				{
					// An empty volume dictionary becomes a null rule, because
					// ToVolumeProtectionRule returns null when there are no groups.
					SetSingleRuleValue(JalderiaPolicyRuleType.DiskSelection, ToVolumeProtectionRule(value.Volumes));
					volumes = value;
					IsDirty = true;
				}
				NotifyPropertyChanged("Volumes");
			}
		}

		/// <summary>Gets or sets the advanced ESX transport modes.</summary>
		/// <value>The transport modes.</value>
		[RaisedProperty]
		public string AdvancedTransportModes
		{
			get
			{
				lock (RPolicyLatch)
				{
					string transportModes;
					GetSingleRuleValue(JalderiaPolicyRuleType.EsxTransportMode, out transportModes);
					return transportModes;
				}
			}
			set
			{
				SetSingleRuleValue(JalderiaPolicyRuleType.EsxTransportMode, value);
				IsDirty = true;
				NotifyPropertyChanged("AdvancedTransportModes");
			}
		}

		/// <summary>Gets or sets the max count of simultaneous agent VMs.</summary>
		/// <value>The simultaneous VM count.</value>
		/// <exception cref="ArgumentOutOfRangeException">VM count is less than zero.</exception>
		[RaisedProperty]
		public int? SimultaneousVmCount
		{
			get
			{
				int count;
				return GetSingleRuleValue(JalderiaPolicyRuleType.EsxSimultaneousVmCount, out count) ? (int?)count : null;
			}
			set
			{
				// Zero is accepted; only negatives are rejected, and a null value passes the check
				// because a lifted comparison with null is false.
				if (value < 0) throw new ArgumentOutOfRangeException("value", "VM count must be above 0");
				SetSingleRuleValue(JalderiaPolicyRuleType.EsxSimultaneousVmCount, value);
				IsDirty = true;
				NotifyPropertyChanged("SimultaneousVmCount");
			}
		}

		/// <summary>Gets or sets a value indicating whether agent optimization is enabled.</summary>
		/// <value>True if agent optimization is enabled; otherwise, false.</value>
		[RaisedProperty]
		public bool EsxAgentOptimization
		{
			get
			{
				// Optimization counts as enabled only when all three rules are present; a partial
				// set reads as false.
				return GetAllRulesExistence(JalderiaPolicyRuleType.DataTransferParameters, JalderiaPolicyRuleType.FilterDriverTrackingParameters,
					JalderiaPolicyRuleType.VmAgentAssignmentRule);
			}
			set
			{
				lock (RPolicyLatch)
				{
					// Each rule is looked up before any change, so enabling only adds the ones
					// that are missing and never duplicates them.
					var dataTransferParameters = Rules.FirstOrDefault(rule => rule.RuleType == JalderiaPolicyRuleType.DataTransferParameters);
					var filterDriverTrackingParameters = Rules.FirstOrDefault(rule => rule.RuleType == JalderiaPolicyRuleType.FilterDriverTrackingParameters);
					var agentAssignmentRule = Rules.FirstOrDefault(rule => rule.RuleType == JalderiaPolicyRuleType.VmAgentAssignmentRule);

					if (!value)
					{
						if (dataTransferParameters != null) Rules.Remove(dataTransferParameters);
						if (filterDriverTrackingParameters != null) Rules.Remove(filterDriverTrackingParameters);
						if (agentAssignmentRule != null) Rules.Remove(agentAssignmentRule);
					}
					else
					{
						if (dataTransferParameters == null)
						{
							var parameters = new PolicyRule(Infrastructure, JalderiaPolicyRuleType.DataTransferParameters) {Name = Name};
							Rules.Add(parameters);
						}
						if (filterDriverTrackingParameters == null)
						{
							var parameters = new PolicyRule(Infrastructure, JalderiaPolicyRuleType.FilterDriverTrackingParameters) {Name = Name};
							Rules.Add(parameters);
						}
						if (agentAssignmentRule == null)
						{
							// The assignment rule excludes computers whose agent role is EsxAgent.
							var parameters = new PolicyRule(Infrastructure, JalderiaPolicyRuleType.VmAgentAssignmentRule)
								{
									Name = Name,
									Parameters = new SearchFilter((long)JalderiaMetaItemSearchFieldId.AgentRole, SearchFilterOperator.Negation, JalderiaComputerRole.EsxAgent)
								};
							Rules.Add(parameters);
						}
					}
					IsDirty = true;
				}
				NotifyPropertyChanged("EsxAgentOptimization");
			}
		}

		/// <summary>Gets or sets the name of the virtual machine suffix.</summary>
		/// <value>The name of the virtual machine suffix.</value>
		[RaisedProperty]
		public string VirtualMachineNameSuffix
		{
			get
			{
				lock (RPolicyLatch)
				{
					string suffix;
					GetSingleRuleValue(JalderiaPolicyRuleType.EsxVirtualMachineNameSuffix, out suffix);
					return suffix;
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.EsxVirtualMachineNameSuffix, value);
					IsDirty = true;
				}
				NotifyPropertyChanged("VirtualMachineNameSuffix");
			}
		}

		/// <summary>Gets or sets a value indicating whether the annotation should be created on target.</summary>
		/// <value>True if the annotation should be created on target; otherwise, false.</value>
		[RaisedProperty]
		public bool CreateTargetAnnotation
		{
			get
			{
				lock (RPolicyLatch)
				{
					return GetRuleExistence(JalderiaPolicyRuleType.DestinationVMAnnotation);
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					SetRuleExistence(JalderiaPolicyRuleType.DestinationVMAnnotation, value);
					IsDirty = true;
				}
				NotifyPropertyChanged("CreateTargetAnnotation");
			}
		}

		/// <summary>Gets or sets a value indicating whether the custom attributes should be created on target.</summary>
		/// <value>True if the custom attributes should be created on target; otherwise, false.</value>
		[RaisedProperty]
		public bool CreateTargetCustomAttributes
		{
			get
			{
				lock (RPolicyLatch)
				{
					return GetRuleExistence(JalderiaPolicyRuleType.DestinationVirtualCustomAttributes);
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					SetRuleExistence(JalderiaPolicyRuleType.DestinationVirtualCustomAttributes, value);
					IsDirty = true;
				}
				NotifyPropertyChanged("CreateTargetCustomAttributes");
			}
		}

		/// <summary>Gets or sets a value indicating whether the independent disks should be skipped.</summary>
		/// <value>True if the independent disks should be skipped; otherwise, false.</value>
		[RaisedProperty]
		public bool SkipIndependentDisks
		{
			get
			{
				lock (RPolicyLatch)
				{
					return GetRuleExistence(JalderiaPolicyRuleType.SkipVMDisksRule);
				}
			}
			set
			{
				lock (RPolicyLatch)
				{
					SetRuleExistence(JalderiaPolicyRuleType.SkipVMDisksRule, value);
					IsDirty = true;
				}
				NotifyPropertyChanged("SkipIndependentDisks");
			}
		}

		/// <summary>Gets a value indicating whether the policy has unsaved modifications.</summary>
		/// <value>True if the policy has unsaved modifications; otherwise, false.</value>
		public override bool IsDirty
		{
			get
			{
				// Child objects carry their own dirty flags, so the policy is dirty when any VM
				// protection entry or the volume collection is modified, even if no rule changed.
				return base.IsDirty || (EsxVmProtection != null && EsxVmProtection.Any(protection => protection.IsDirty)) || Volumes.IsDirty;
			}
			protected set { base.IsDirty = value; }
		}

		/// <summary>Refreshes the policy.</summary>
		public override void Refresh()
		{
			base.Refresh();
			// Dropping the caches makes the next read rebuild them from the refreshed rules.
			esxVmProtection = null;
			volumes = null;
		}

		/// <summary>Updates the policy.</summary>
		/// <returns>True if update is successful; otherwise, false.</returns>
		public override bool Update()
		{
			if (EsxVmProtection != null && EsxVmProtection.Any(protection => protection.IsDirty))
			{
				// Self-assignment runs the setter, which writes edits made inside the child
				// objects back into the policy rules before saving.
				EsxVmProtection = EsxVmProtection;
			}
			
			if (Volumes != null && Volumes.IsDirty)
			{
				// Same write-back for volume edits; without it they would be lost on save.
				Volumes = Volumes;
			}

			if (base.Update())
			{
				// Caches are dropped only after a successful save; on failure the edited objects
				// stay in place.
				esxVmProtection = null;
				volumes = null;
				return true;
			}

			return false;
		}

		/// <summary>Adds the policy to the server.</summary>
		internal override void Add()
		{
			if (EsxVmProtection != null && EsxVmProtection.Any(protection => protection.IsDirty))
			{
				EsxVmProtection = EsxVmProtection;
			}

			if (Volumes != null && Volumes.IsDirty)
			{
				Volumes = Volumes;
			}

			base.Add();
			// Unlike Update, caches are dropped after Add with no success check; an exception from
			// base.Add skips this.
			esxVmProtection = null;
			volumes = null;
		}

		/// <summary>
		/// Maps each root filter value to its volume names, e.g. a root "vm1" with children "C:"
		/// and "D:" gives {"vm1": [C:, D:]}. A repeated root value makes Dictionary.Add throw.
		/// </summary>
		internal Dictionary<string, IEnumerable<VolumeInfo>> FromVolumeProtectionRule(MetaItemSelection volumeProtectionRule)
		{
			if (volumeProtectionRule == null) return null;

			var result = new Dictionary<string, IEnumerable<VolumeInfo>>();
			foreach (var field in volumeProtectionRule.filter.filters)
			{
				// The volume list is a deferred query over the filter, evaluated each time it is
				// enumerated.
				result.Add((string)field.value, field.filters.Select(f => (object)f.value).Cast<string>().Select(c => new VolumeInfo { VolumeName = c }));
			}
			return result;
		}

		internal MetaItemSelection ToVolumeProtectionRule(Dictionary<string, IEnumerable<VolumeInfo>> sdkVolumeProtection)
		{
			MetaItemSelection result = null;
			// A null dictionary throws here; an empty one yields a null selection.
			if (sdkVolumeProtection.Any())
			{
				var fields = new List<SearchFilter>();
				foreach (var group in sdkVolumeProtection)
				{
					var values = new List<SearchFilter>();
					foreach (var protection in group.Value)
					{
						values.Add(new SearchFilter((long)JalderiaMetaItemSearchFieldId.VolumeName, SearchFilterOperator.Equality, protection.VolumeName));
					}
					var field = new SearchFilter((long)JalderiaMetaItemSearchFieldId.Root, SearchFilterOperator.Equality, group.Key) { filters = values.ToArray() };
					fields.Add(field);
				}
				// The groups are OR-joined, so a volume matches under any listed root.
				result = new MetaItemSelection {filter = new SearchFilter(fields.ToArray(), JunctionOperator.Or)};
			}
			return result;
		}
	}
}
