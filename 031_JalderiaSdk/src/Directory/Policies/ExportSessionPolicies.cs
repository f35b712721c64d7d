/*
 * Describes policies that export a stored backup session, keeping their values as rules through
 * GetSingleRuleValue and SetSingleRuleValue. ExportSessionPolicyBase stores the source session as
 * storage, catalog and session references and resolves them back through Infrastructure.Storages.
 * ExportSessionContainersPolicy adds a destination path, and the three sealed classes add disk
 * parameters, storage parameters or a hypervisor type. Each setter writes its rule, sets IsDirty
 * and raises a change notification by property name. Each sealed class passes its type to
 * AddRaisedProperties once, in its static constructor.
 */
using System;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.VirtualDisk;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.ObjectModel.DataStorage;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Storages;

namespace Jalderia.Sdk.Directory.Policies
{
	public abstract class ExportSessionPolicyBase : Policy
	{
		internal ExportSessionPolicyBase(Infrastructure infrastructure, JalderiaPolicyType policyType) : base(infrastructure, policyType, true)
		{
			this.ComponentId = JalderiaComponentFlag.Native;
		}

		[RaisedProperty]
		public Session Session
		{
			get
			{
				JalderiaStorageInfo storageInfo;
				Guid sessionId, catalogId, storageId;

				// The single | makes both lookups run, so storageId and storageInfo are both
				// filled; either a stored id or stored info is enough to go on.
				if (GetSingleRuleValue(JalderiaPolicyRuleType.SourceStorageObjectRef, out storageId) |
					GetSingleRuleValue(JalderiaPolicyRuleType.SourceStorageInfo, out storageInfo))
				{
					if (GetSingleRuleValue(JalderiaPolicyRuleType.SourceCatalogObjectRef, out catalogId) &&
						GetSingleRuleValue(JalderiaPolicyRuleType.SourceSessionObjectRef, out sessionId))
					{
						// When no storage id was stored, as in the setter's temporary-id case, the
						// id is taken from the stored storage info instead.
						if (storageId == Guid.Empty)
						{
							storageId = storageInfo.id;
						}

						// Any level that is not found, whether storage, catalog or session, ends
						// the lookup with null rather than an exception.
						var storage = Infrastructure.Storages.FirstOrDefault(st => st.Id == storageId);

						if (storage == null)
						{
							return null;
						}

						var catalog = storage.Catalogs.FirstOrDefault(ctlg => ctlg.Id == catalogId);

						if (catalog == null)
						{
							return null;
						}

						return catalog.Sessions.FirstOrDefault(session => session.Id == sessionId);
					}
				}

				return null;
			}

			set
			{
				// A storage with a temporary id is saved by its full info, any other by its id;
				// the getter falls back to the info when no id is stored.
				if (value.Catalog.Storage.TempStorageId != Guid.Empty)
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.SourceStorageInfo, value.Catalog.Storage.StorageInfo);
					SetSingleRuleValue(JalderiaPolicyRuleType.SourceStorageObjectRef, (object)null);
				}
				else
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.SourceStorageObjectRef, value.Catalog.Storage.Id);
				}
				// Session and catalog ids are written in both branches; the getter needs both of
				// them plus a storage id or storage info to resolve a session.
				SetSingleRuleValue(JalderiaPolicyRuleType.SourceSessionObjectRef, value.Id);
				SetSingleRuleValue(JalderiaPolicyRuleType.SourceCatalogObjectRef, value.Catalog.Id);

				IsDirty = true;
				NotifyPropertyChanged("Session");
			}
		}
	}

	public abstract class ExportSessionContainersPolicy : ExportSessionPolicyBase
	{
		internal ExportSessionContainersPolicy(Infrastructure infrastructure, JalderiaPolicyType policyType) : base(infrastructure, policyType)
		{
		}

		/// <summary>
		/// Name of destination virtual machine or virtual disk
		/// </summary>
		[RaisedProperty]
		internal string Destination
		{
			get
			{
				string pathAndName;

				if (GetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationPath, out pathAndName))
				{
					return pathAndName;
				}

				return null;
			}
			set
			{
				SetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationPath, value);

				IsDirty = true;
				NotifyPropertyChanged("Destination");
			}
		}
	}


	public sealed class ExportSessionDisksPolicy : ExportSessionContainersPolicy
	{
		static ExportSessionDisksPolicy()
		{
			// A static constructor runs once, before the type is first used, so this registration
			// happens exactly once per type.
			AddRaisedProperties(typeof(ExportSessionDisksPolicy));
		}

		internal ExportSessionDisksPolicy(Infrastructure infrastructure) : base(infrastructure, JalderiaPolicyType.ExportSessionDisks)
		{
		}

		[RaisedProperty]
		public VirtualDiskParams DiskParams
		{
			get
			{
				VirtualDiskParams diskParameters;
				// The bool result is ignored, so when no rule is stored the getter returns
				// whatever the call left in the out value.
				GetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationDiskParams, out diskParameters);
				return diskParameters;
			}

			set
			{
				SetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationDiskParams, value);

				IsDirty = true;
				NotifyPropertyChanged("DiskParams");
			}
		}
	}

	public sealed class ExportSessionPolicy : ExportSessionPolicyBase
	{
		static ExportSessionPolicy()
		{
			AddRaisedProperties(typeof(ExportSessionPolicy));
		}

		internal ExportSessionPolicy(Infrastructure infrastructure) : base(infrastructure, JalderiaPolicyType.ExportSession)
		{
			this.ComponentId = JalderiaComponentFlag.Native;
		}

		[RaisedProperty]
		public StorageParameters StorageParameters
		{
			get
			{
				StorageParams parameters;
				GetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationStorageOptions, out parameters);
				// The stored value is always wrapped in a new StorageParameters, so this getter
				// never returns null even when no options were stored.
				return new StorageParameters(parameters);
			}

			set
			{
				// Write new storage parameters
				if (value == null)
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationStorageOptions, value);
				}
				else
				{
					SetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionDestinationStorageOptions,
					 new StorageParams
					 {
						 Address = value.Address,
						 EncryptionCredentialHost = value.EncryptionCredentialHost,
						 EncryptionParams = value.EncryptionParams,
						 Name = value.Name,
						 VirtualDiskParams = value.VirtualDiskParams
					 });
				}

				IsDirty = true;
				NotifyPropertyChanged("StorageParameters");
			}
		}
	}

	public sealed class ExportSessionVirtualMachinePolicy : ExportSessionContainersPolicy
	{
		static ExportSessionVirtualMachinePolicy()
		{
			AddRaisedProperties(typeof(ExportSessionVirtualMachinePolicy));
		}

		internal ExportSessionVirtualMachinePolicy(Infrastructure infrastructure) : base(infrastructure, JalderiaPolicyType.ExportSessionVirtualMachine)
		{
		}

		[RaisedProperty]
		public HypervisorType HypervisorType
		{
			get
			{
				HypervisorType hypervisorType;
				GetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionHypervisorType, out hypervisorType);
				return hypervisorType;
			}

			set
			{
				SetSingleRuleValue(JalderiaPolicyRuleType.ExportSessionHypervisorType, value);

				IsDirty = true;
				NotifyPropertyChanged("HypervisorType");
			}
		}
	}
}
