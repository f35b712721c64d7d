/*
 * Turns native-compatible parameter structs into editable managed objects and back again. Each
 * class's internal constructor copies a struct into properties, converting uint flags to bool,
 * uint codes to enums through InteropHelper.GetCheckedValue, and byte arrays to IPAddress. Several
 * string setters run InteropHelper.CheckMaxLength before storing. GetNativeCopy reverses each
 * conversion (enum cast to uint, bool to 0 or 1, IPAddress to its bytes) to rebuild the struct,
 * and Save passes the whole object to the matching RmbEngine setter. The usual order is: build
 * from a native struct, change properties, then call Save.
 */
using System;
using System.Net;
using Rmb2.Interop.ErrorManager;
using Rmb2.Interop.PublicTypes.NativeEnums;
using Rmb2.Interop.PublicTypes.InteropEnums;
using Rmb2.Interop.InternalTypes;

namespace Rmb2.Interop.PublicTypes
{
	#region NetworkShareMountParameters
	/// <summary>
	/// Mount settings for a network backup store; instances come only from a native struct because
	/// the constructor is internal.
	/// </summary>
	public sealed class NetworkShareMountParameters : RmbObject
	{
        internal NetworkShareMountParameters(NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible nativeStructure)
		{
			// The string members are assigned through their properties, not their fields, so
			// values read from native memory pass the same CheckMaxLength step as values set by
			// callers.
			this.MountNetworkBackupStorageAfterBooting = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Mount_a_network_backup_storage_after_booting);
			MountPath = nativeStructure.Mount_path;
			User = nativeStructure.User;
			Password = nativeStructure.Password;
		}
		
		public WorkingMode MountNetworkBackupStorageAfterBooting { get; set; }
		
		/// <summary>
		/// The backing field changes only after CheckMaxLength returns, so if the check throws, the
		/// earlier value stays.
		/// </summary>
		string mountPath;
		public string MountPath
		{
			get { return mountPath; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				mountPath = value;
			}
		}
		
		string user;
		public string User
		{
			get { return user; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				user = value;
			}
		}
		
		string password;
		public string Password
		{
			get { return password; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				password = value;
			}
		}

		/// <summary>
		/// Sends the current property values to the engine; edits made through the setters take
		/// effect only once this is called.
		/// </summary>
		public override void Save()
		{
			RmbEngine.SetNetworkShareMountParameters(this);
		}

		/// <summary>
		/// Builds a new struct on each call, so changing the returned copy does not change this
		/// object.
		/// </summary>
		internal NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible  GetNativeCopy()
		{
			NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible nativeStruct = new NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible
			{ 
				Mount_a_network_backup_storage_after_booting = (uint)this.MountNetworkBackupStorageAfterBooting, 
				Mount_path = this.MountPath, 
				User = this.user, 
				Password = this.Password
			};
			
			return nativeStruct;
		}
	}
	#endregion

	#region McServerDrivenModeParameters
	/// <summary>
	/// Server-driven deployment options, with one destination disk number, four on/off switches and
	/// two checked strings.
	/// </summary>
	public sealed class McServerDrivenModeParameters : RmbObject
	{
        internal McServerDrivenModeParameters(MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible nativeStructure)
		{
			this.DestinationHardDiskNumber = nativeStructure.Destination_Hard_Disk_number;
			// Convert.ToBoolean maps any nonzero uint to true; a stored 2 reads as true and is
			// written back by GetNativeCopy as 1.
			this.ClearHardDiskBeforeDeployment = Convert.ToBoolean(nativeStructure.Clear_the_hard_disk_before_deployment);
			this.HidePartitionsAfterDeployment = Convert.ToBoolean(nativeStructure.Hide_partitions_after_deployment);
			this.CheckSystemIntegrityAfterDeployment = Convert.ToBoolean(nativeStructure.Check_the_system_integrity_after_deployment);
			this.DoUefiNvramFixupAfterDeployment = Convert.ToBoolean(nativeStructure.Do_UEFI_NVRAM_fixup_after_deployment);
			// Goes through the SessionId setter, so the length check runs on the native value.
			SessionId = nativeStructure.Set_session_ID_for_the_Server_driving_mode;
			CustomPslScript = nativeStructure.Assign_custom_psl_script_to_execute_before_deployment;
		}
		
		string sessionId;
		public string SessionId
		{
			get { return sessionId; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				sessionId = value;
			}
		}
		
		string customPslScript;
		public string CustomPslScript
		{
			get { return customPslScript; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				customPslScript = value;
			}
		}
		
		/// <summary>
		/// Stored as received, with no range check against the disks that exist.
		/// </summary>
		public uint DestinationHardDiskNumber { get; set; }
		
		public bool ClearHardDiskBeforeDeployment { get; set; }
		
		public bool HidePartitionsAfterDeployment { get; set; }
		
		public bool CheckSystemIntegrityAfterDeployment { get; set; }
		
		public bool DoUefiNvramFixupAfterDeployment { get; set; }

		public override void Save()
		{
			RmbEngine.SetMcServerDrivenModeParameters(this);
		}

		internal MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible  GetNativeCopy()
		{
			// Convert.ToUInt32 writes each bool as exactly 1 or 0.
			MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible nativeStruct = new MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible
			{ 
				Destination_Hard_Disk_number = this.DestinationHardDiskNumber, 
				Clear_the_hard_disk_before_deployment = Convert.ToUInt32(this.ClearHardDiskBeforeDeployment), 
				Hide_partitions_after_deployment = Convert.ToUInt32(this.HidePartitionsAfterDeployment), 
				Check_the_system_integrity_after_deployment = Convert.ToUInt32(this.CheckSystemIntegrityAfterDeployment), 
				Do_UEFI_NVRAM_fixup_after_deployment = Convert.ToUInt32(this.DoUefiNvramFixupAfterDeployment), 
				Set_session_ID_for_the_Server_driving_mode = this.SessionId, 
				Assign_custom_psl_script_to_execute_before_deployment = this.CustomPslScript
			};
			
			return nativeStruct;
		}
	}
	#endregion

	#region NetworkAdapterParameters
	/// <summary>
	/// Network adapter settings; the three addresses are held as IPAddress and turned back into
	/// byte arrays for native code.
	/// </summary>
	public sealed class NetworkAdapterParameters : RmbObject
	{
		internal NetworkAdapterParameters(NETWORK_ADAPTER_PARAMETERS_NativeCompatible nativeStructure)
		{
			// GetCheckedValue is applied to each of the three enum fields before the value is
			// kept.
			this.ConnectToNetworkAfterBooting = InteropHelper.GetCheckedValue<WorkingMode>(nativeStructure.Connect_to_the_network_after_booting);
			this.NetworkAdapterToUse = nativeStructure.Choose_network_adapter_to_use;
			this.ObtainAnIpWay = InteropHelper.GetCheckedValue<ObtainAnIpWay>(nativeStructure.Obtain_an_IP_way);
			this.ScanLanAdapters = Convert.ToBoolean(nativeStructure.Scan_LAN_adapters);
			// IPAddress(byte[]) needs 4 bytes for IPv4 or 16 for IPv6; any other length throws,
			// and so does a null array. The addresses are built whatever ObtainAnIpWay says.
			IpAddress = new IPAddress(nativeStructure.IP_address);
			SubnetMask = new IPAddress(nativeStructure.Subnet_mask);
			DnsServer = new IPAddress(nativeStructure.DNS);
			UseTimeServer = nativeStructure.Use_time_server;
			TimeServer = nativeStructure.Time_server;
			LookUpZone = nativeStructure.LookUpZone;
			SetHostnameMode = InteropHelper.GetCheckedValue<SetHostnameMode>(nativeStructure.SetHostName);
			HostName = nativeStructure.HostName;
		}
		
		public WorkingMode ConnectToNetworkAfterBooting { get; set; }
		
		public uint NetworkAdapterToUse { get; set; }
		
		public ObtainAnIpWay ObtainAnIpWay { get; set; }
		
		public bool ScanLanAdapters { get; set; }
		
		public IPAddress IpAddress { get; set; }
		
		public IPAddress SubnetMask { get; set; }
		
		public IPAddress DnsServer { get; set; }
		
		/// <summary>
		/// Kept as the raw uint, not turned into a bool, so GetNativeCopy passes through any value
		/// unchanged.
		/// </summary>
		public uint UseTimeServer { get; set; }
		
		/// <summary>
		/// TimeServer, LookUpZone and HostName are plain auto-properties, so no CheckMaxLength step
		/// runs when they are set.
		/// </summary>
		public string TimeServer { get; set; }
		
		public string LookUpZone { get; set; }
		
		public SetHostnameMode SetHostnameMode { get; set; }
		
		public string HostName { get; set; }

		public override void Save()
		{
			RmbEngine.SetNetworkAdapterParameters(this);
		}

		internal NETWORK_ADAPTER_PARAMETERS_NativeCompatible  GetNativeCopy()
		{
			// IpAddress, SubnetMask and DnsServer must be non-null here, since GetAddressBytes is
			// called on each; an IPv4 address gives 4 bytes.
			NETWORK_ADAPTER_PARAMETERS_NativeCompatible nativeStruct = new NETWORK_ADAPTER_PARAMETERS_NativeCompatible
			{ 
				Connect_to_the_network_after_booting = (uint)this.ConnectToNetworkAfterBooting, 
				Choose_network_adapter_to_use = this.NetworkAdapterToUse, 
				Obtain_an_IP_way = (uint)this.ObtainAnIpWay, 
				Scan_LAN_adapters = Convert.ToUInt32(this.ScanLanAdapters), 
				IP_address = this.IpAddress.GetAddressBytes(), 
				Subnet_mask = this.SubnetMask.GetAddressBytes(), 
				DNS = this.DnsServer.GetAddressBytes(), 
				Use_time_server = this.UseTimeServer, 
				Time_server = this.TimeServer, 
				LookUpZone = this.LookUpZone, 
				SetHostName = (uint)this.SetHostnameMode, 
				HostName = this.HostName
			};
			
			return nativeStruct;
		}
	}
	#endregion

	#region CustomImagePath
	/// <summary>
	/// Pairs an image type with a path whose length is checked.
	/// </summary>
	public sealed class CustomImagePath : RmbObject
	{
        internal CustomImagePath(CUSTOM_IMAGE_PATH_NativeCompatible nativeStructure)
		{
			// The native uint goes through GetCheckedValue before it becomes an ImageType.
			this.ImageType = InteropHelper.GetCheckedValue<ImageType>(nativeStructure.Custom_image_type);
			ImagePath = nativeStructure.Custom_image_path;
		}
		
		public ImageType ImageType { get; set; }
		
		string imagePath;
		public string ImagePath
		{
			get { return imagePath; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				imagePath = value;
			}
		}

		/// <summary>
		/// Hands this object to the engine so the path and type are applied together.
		/// </summary>
		public override void Save()
		{
			RmbEngine.SetCustomImagePath(this);
		}

		internal CUSTOM_IMAGE_PATH_NativeCompatible  GetNativeCopy()
		{
			CUSTOM_IMAGE_PATH_NativeCompatible nativeStruct = new CUSTOM_IMAGE_PATH_NativeCompatible
			{ 
				Custom_image_type = (uint)this.ImageType, 
				Custom_image_path = this.ImagePath
			};
			
			return nativeStruct;
		}
	}
	#endregion

	#region McClientDrivenModeParameters
	/// <summary>
	/// Client-driven deployment options that name the infrastructure server by name and by IP
	/// address.
	/// </summary>
	public sealed class McClientDrivenModeParameters : RmbObject
	{
        internal McClientDrivenModeParameters(MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible nativeStructure)
		{
			this.InfrastructureServerWay = InteropHelper.GetCheckedValue<InfrastructureServerWay>(nativeStructure.Specifying_infrastructure_server_way);
			ServerName = nativeStructure.Server_name;
			// Same byte-array rule as the adapter addresses: 4 or 16 bytes, otherwise the
			// constructor throws.
			ServerIpAddress = new IPAddress(nativeStructure.Server_IP_address);
			ImageToDeploy = nativeStructure.Specify_image_to_deploy;
			DestinationHardDiskNumber = nativeStructure.Destination_Hard_Disk_number;
			// Nonzero native values read as enabled; GetNativeCopy writes 1 for enabled and 0 for
			// disabled.
			IsSilentModeForUnicastWizardEnabled = Convert.ToBoolean(nativeStructure.Silent_mode_for_Unicast_Wizard);
		}
		
		public InfrastructureServerWay InfrastructureServerWay { get; set; }
		
		string serverName;
		public string ServerName
		{
			get { return serverName; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				serverName = value;
			}
		}
		
		public IPAddress ServerIpAddress { get; set; }
		
		string imageToDeploy;
		public string ImageToDeploy
		{
			get { return imageToDeploy; }
			set
			{
				 InteropHelper.CheckMaxLength(value);
				imageToDeploy = value;
			}
		}
		
		public uint DestinationHardDiskNumber { get; set; }
		
		public bool IsSilentModeForUnicastWizardEnabled { get; set; }

		public override void Save()
		{
			RmbEngine.SetMcClientDrivenModeParameters(this);
		}

		internal MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible  GetNativeCopy()
		{
			// ServerIpAddress must be set before this runs because its bytes are read without a
			// null check; the enum is cast straight to uint with no range check.
			MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible nativeStruct = new MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible
			{ 
				Specifying_infrastructure_server_way = (uint)this.InfrastructureServerWay, 
				Server_name = this.ServerName, 
				Server_IP_address = this.ServerIpAddress.GetAddressBytes(), 
				Specify_image_to_deploy = this.ImageToDeploy, 
				Destination_Hard_Disk_number = this.DestinationHardDiskNumber, 
				Silent_mode_for_Unicast_Wizard = Convert.ToUInt32(this.IsSilentModeForUnicastWizardEnabled)
			};
			
			return nativeStruct;
		}
	}
	#endregion
}
