using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Jalderia.Base;

namespace Jalderia.Common
{
	/// <summary>
	/// Flags of particular components.
	/// Can specify combinations of flags using bit-OR operator
	/// to denote group of components.
	/// Used as argument of directories to denote component state,
	/// as arguments of search filters, etc.
	/// NOTE: each bit that designates a component should contain only one
	/// bit set; enum should not contain bit masks for composite flags.
	/// </summary>
	[Serializable]
	[Flags]
	public enum JalderiaComponentFlag : long
	{
		/// <summary>
		/// Unidentified component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.Unknown")]
		Unknown = 0,

		/// <summary>
		/// Directory component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.Directory")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaDirectoryManager), typeof(IJalderiaPolicyManager), typeof(IJalderiaStorageManager), typeof(IJalderiaLogCollector))]
		[JalderiaMandatoryComponent]
		Directory = 1 << 0,

		/// <summary>
		/// Inter-module messages manager.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.EventManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaEventLogger), typeof(IJalderiaEventManager))]
		[JalderiaMandatoryComponent]
		EventManager = 1 << 1,

		/// <summary>
		/// Backup agent component.
		/// Should be installed on every computer being target of
		/// backup/replication policy.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.Agent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaBackupItemNavigator), typeof(IJalderiaMetaItemNavigator))]
		Agent = 1 << 2,

		/// <summary>
		/// ESX backup agent component.
		/// Should be installed on every computer being target of
		/// ESX backup/replication policy.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.EsxAgent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaBackupItemNavigator), typeof(IJalderiaMetaItemNavigator))]
		EsxAgent = 1 << 3,

		/// <summary>
		/// TM is a module, which monitors JALDERIA components state and
		/// manages specific repeatable administrative tasks.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TaskManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TaskManager = 1 << 4,

		/// <summary>
		/// High level module which manage storage media state.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StorageAttendant")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaStorageAttendant))]
		StorageAttendant = 1 << 5,

		/// <summary>
		/// Component for install remote components such a Agent of EsxAgent over network
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.InstallationServer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ComputerRoleAttribue(JalderiaComputerRole.InstallationServer)]
		InstallationServer = 1 << 6,

		/// <summary>
		/// MBR backup agent.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.MbrBackupAgent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		MbrBackupAgent = 1 << 7,

		/// <summary>
		/// Client side for data transport.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TransportClient")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TransportClient = 1 << 8,

		/// <summary>
		/// Server side for data transport.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TransportServer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TransportServer = 1 << 9,

		/// <summary>
		/// Agent, which is used for testing TransportDriver component.
		/// Reloads TD module on Start.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TransportTestAgent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TransportTestAgent = 1 << 10,

		/// <summary>
		/// Script agent component
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.ScriptAgent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		ScriptAgent = 1 << 11,

		/// <summary>
		/// ReportManager component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.ReportManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		ReportManager = 1 << 12,

		/// <summary>
		/// Settings component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.Settings")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaSettings))]
		Settings = 1 << 13,

		/// <summary>
		/// CredentialsProvider component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.CredentialsProvider")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(Security.IJalderiaCredentialsProvider))]
		CredentialsProvider = 1 << 14,

		/// <summary>
		/// Send mail messages component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.MailClient")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		MailClient = 1 << 15,

		/// <summary>
		/// CredentialsManager component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.CredentialsManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(Security.IJalderiaCredentialsManager))]
		CredentialsManager = 1 << 16,

		/// <summary>
		/// QT wizard.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.QTWizard")]
		[ComponentDataVersion(1)]
		QTWizard = 1L << 31 | 1 << 17,

		/// <summary>
		/// TransportEcho test IO.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TransportEchoIO")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TransportEchoIO = 1 << 18,

		/// <summary>
		/// Component manager.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.ComponentManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaComponentManager))]
		ComponentManager = 1 << 19,

		/// <summary>
		/// VimSdk manager.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.VimSdk")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		VimSdk = 1 << 20,

		/// <summary>
		/// TestComponent.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TestComponent")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TestComponent = 1 << 21,

		/// <summary>
		/// AgentEmulator.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.AgentEmulator")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaBackupItemNavigator), typeof(IJalderiaMetaItemNavigator))]
		AgentEmulator = 1 << 22,

		/// <summary>
		/// Recovery assistant.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.RecoveryAssistant")]
		[ComponentDataVersion(1)]
		RecoveryAssistant = 1L << 31 | 1 << 22,

		/// <summary>
		/// MessageBus.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.MessageBus")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		MessageBus = 1 << 23,

		/// <summary>
		/// Wake-On-Lan Assistant.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.WakeOnLanAssistant")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		WakeOnLanAssistant = 1 << 24,

		/// <summary>
		/// SibStorage.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.SibStorage")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ComputerRoleAttribue(JalderiaComputerRole.SibStorage)]
		SibStorage = 1 << 25,

		/// <summary>
		/// License Manager.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.LicenseManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		LicenseManager = 1 << 26,

		/// <summary>
		/// ExternalComponents.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.External")]
		[ComponentDataVersion(1)]
		External = unchecked((long)1 << 31),

		/// <summary>
		/// Principal.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.Principal")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		Principal = 1L << 32,

		/// <summary>
		/// Esx autotest.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.EsxAutotest")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		EsxAutotest = 1L << 33,

		/// <summary>
		/// NFS/WebDAV server.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.NfsServer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ComputerRoleAttribue(JalderiaComputerRole.NfsServer)]
		NfsServer = 1L << 34,

		/// <summary>
		/// ComputerEnvironment.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.ComputerEnvironment")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		ComputerEnvironment = 1L << 35,

		/// <summary>
		/// BlockMounter.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.BlockMounter")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		BlockMounter = 1L << 36,

		/// <summary>
		/// Wipe Manager.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.WipeManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		WipeManager = 1L << 37,

		/// <summary>
		/// Esx Virtualizer.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.EsxVirtualizer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		EsxVirtualizer = 1L << 38,

		/// <summary>
		/// NFS/WebDAV server virtualizer.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.NfsVirtualizer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ComputerRoleAttribue(JalderiaComputerRole.NfsServer)]
		NfsVirtualizer = 1L << 39,

		/// <summary>
		/// Storage export.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StorageExport")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		StorageExport = 1L << 40,

		/// <summary>
		/// Storage Services.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StorageServices")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		StorageServices = 1L << 41,

		/// <summary>
		/// Esx Virtual Framework.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.EsxVirtualFramework")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		EsxVirtualFramework = 1L << 42,

		/// <summary>
		/// Volume recovery planner.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.VolumeRecoveryPlanner")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		VolumeRecoveryPlanner = 1L << 43,

		/// <summary>
		/// Token services.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TokenServices")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(Security.ITokens))]
		TokenServices = 1L << 45,

		/// <summary>
		/// This member has no JalderiaComponentInterfaces attribute, unlike most components. Its
		/// ComputerRoleAttribue ties it to the AdminServer role.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.NotificationManager")]
		[ComponentDataVersion(1)]
		[ComputerRoleAttribue(JalderiaComputerRole.AdminServer)]
		NotificationManager = 1L << 46,

		/// <summary>
		/// VMware Connection Manager
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.VMwareConnectionManager")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		VMwareConnectionManager = 1L << 47,

		/// <summary>
		/// Storage archiver
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StorageArchiver")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		StorageArchiver = 1L << 48,

		/// <summary>
		/// Certification Authority
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.CertificationAuthority")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		CertificationAuthority = 1L << 49,

		/// <summary>
		/// Granular recovery.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.GranularRecovery")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent), typeof(IJalderiaMetaItemNavigator))]
		GranularRecovery = 1L << 50,

		/// <summary>
		///  Backup & Recovery Remote Agent Coordinator.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.PhysicalAgentCoordinator")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ForeignTask]
		PhysicalAgentCoordinator = 1L << 51,

		/// <summary>
		/// Backup & Recovery Remote Agent Adapter.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StandaloneAdapter")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		[ForeignTask]
		StandaloneAdapter = 1L << 52,

		/// <summary>
		/// Bit 44 is not assigned to any member. All below is 0xFFFFFFFFFFFFFFF, which is 60 bits,
		/// so it covers bits 0 to 59 only. Any new flag must stay below 1L &lt;&lt; 60 to be
		/// included in All.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.TrustedClients")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		TrustedClients = 1L << 53,

		/// <summary>
		/// StorageTransfer component.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.StorageTransfer")]
		[ComponentDataVersion(1)]
		[JalderiaComponentInterfaces(typeof(IJalderiaComponent))]
		StorageTransfer = 1L << 54,

		/// <summary>
		/// Names the SDK and object model use. None and NotAssigned are Unknown, "no component".
		/// Components new here take the free bits 44 and 55 to 59; GLOBAL_DEDUPLICATION takes bit 60 alone.
		/// A name for a role of an existing component is that component's bit with one or two of
		/// the bits 60 to 62 added (as QTWizard adds bit 31 to 17), so every value stays unique and
		/// HasFlag on the component's own bit still holds.
		/// </summary>
		None = Unknown,
		NotAssigned = Unknown,
		BmrMsiRepository = 1L << 44,
		BareMetalRecoveryConfig = 1L << 55,
		RelayUpdate = 1L << 56,
		HyperV = 1L << 57,
		Tool = 1L << 58,
		Native = 1L << 59,
		GLOBAL_DEDUPLICATION = 1L << 60,
		HYPERV = 1L << 60 | HyperV,
		JalderiaDirectoryManager = 1L << 60 | Directory,
		DirectoryService = 1L << 61 | Directory,
		Computer = 1L << 62 | Directory,
		ComputerManager = 1L << 60 | 1L << 61 | Directory,
		Task = 1L << 60 | TaskManager,
		Tasks = 1L << 61 | TaskManager,
		JalderiaTaskManager = 1L << 62 | TaskManager,
		TaskManagerDB = 1L << 60 | 1L << 61 | TaskManager,
		TaskMonitoringComponent = 1L << 60 | 1L << 62 | TaskManager,
		JalderiaEventManager = 1L << 60 | EventManager,
		EventManagerDB = 1L << 61 | EventManager,
		EventMonitoringComponent = 1L << 62 | EventManager,
		JalderiaNotificationManager = 1L << 60 | NotificationManager,
		Notification = 1L << 61 | NotificationManager,
		NotificationCollector = 1L << 62 | NotificationManager,
		JalderiaCredentialsManager = 1L << 60 | CredentialsManager,
		ESXAgent = 1L << 60 | EsxAgent,
		Esx = 1L << 61 | EsxAgent,
		ESX = 1L << 62 | EsxAgent,
		PhysicalAgent = 1L << 60 | Agent,
		Workstation = 1L << 61 | Agent,
		JalderiaComponentFlag_PhysicalRecovery = 1L << 62 | Agent,
		NFS = 1L << 60 | NfsVirtualizer,
		Virtualization = 1L << 61 | NfsVirtualizer,
		Storage = 1L << 60 | StorageAttendant,
		StorageMgr = 1L << 61 | StorageAttendant,
		StorageAttach = 1L << 62 | StorageAttendant,
		NBaseStorageArchiving = 1L << 60 | StorageArchiver,
		InstallService = 1L << 60 | InstallationServer,
		GRU = 1L << 60 | GranularRecovery,
		Emulation = 1L << 60 | AgentEmulator,
		MessageBusComponent = 1L << 60 | MessageBus,

		/// <summary>
		/// All components.
		/// </summary>
		[LocalizableDescription(Description = "JalderiaComponentFlag.All")]
		All = 0xFFFFFFFFFFFFFFF
	}


	/// <summary>
	/// This is not a flags enum, so a value holds exactly one source. The explicit numbers keep
	/// each source's value fixed even if members are reordered.
	/// </summary>
	public enum JalderiaComponentSource
		: int
	{
		Default = 0,
		VirtualizationAddon = 1,
		EsxStorageMedium = 2,
		RemovableStorageMedium = 3
	}

	/// <summary>
	/// Describes directory info about some referenced computer.
	/// </summary>
	[Serializable]
	public struct JalderiaComputerInfo
	{
		/// <summary>
		/// Unique identifier.
		/// </summary>
		public Guid id;

		/// <summary>
		/// IP address.
		/// </summary>
		public string address;

		/// <summary>
		/// Computer Machine name.
		/// </summary>
		public string machineName;

		/// <summary>
		/// TCP port used by Common components to talk with this computer.
		/// </summary>
		public int port;

		/// <summary>
		/// TCP port used by Intercommunication components to talk with this computer.
		/// </summary>
		public int portIc;

		/// <summary>
		/// TCP port used by Transport components to talk with this computer.
		/// </summary>
		public int portTr;

		/// <summary>
		/// Role of the computer.
		/// </summary>
		public JalderiaComputerRole role;

		/// <summary>
		/// Computer state.
		/// </summary>
		public JalderiaComputerState state;

		/// <summary>
		/// Date and time when computer has been added to the directory.
		/// </summary>
		public DateTime creationTime;

		/// <summary>
		/// Date and time when computer info has been changed.
		/// </summary>
		public DateTime modificationTime;

		/// <summary>
		/// Dictionary with computer custom properties (by custom property name).
		/// </summary>
		public System.Collections.Hashtable properties;

		/// <summary>
		/// Date and time when last replica has been created.
		/// </summary>
		public DateTime? replicaTime;

		/// <summary>
		/// Status to replicate to.
		/// </summary>
		public JalderiaComponentFlag FinalReplicaStatus;

		/// <summary>
		///  Time to replicate to.
		/// </summary>
		public DateTime? FinalReplicaTime;

		/// <summary>
		/// TCP port used by Access components to talk with this computer.
		/// </summary>
		public int portSc;

		/// <summary>
		/// TCP port used by Access components to talk with this computer.
		/// </summary>
		public int portAd;

		/// <summary>
		/// TCP port used by Intercommunication components to talk with this computer.
		/// </summary>
		public int portIcSc;

		/// <summary>
		/// TCP port used by Intercommunication components to talk with this computer.
		/// </summary>
		public int portIcAd;

		/// <summary>
		/// Address type.
		/// </summary>
		public Jalderia.Base.ComputerAddressType addressType;

		/// <summary>
		/// Cluster name.
		/// </summary>
		public string clusterName;

		/// <summary>
		/// Machine ID.
		/// </summary>
		public string machineId;

		/// <summary>
		/// Certificate ID.
		/// </summary>
		public string CertificateId;
	}

	/// <summary>
	/// Properties of computer.
	/// </summary>
	[Serializable]
	public enum JalderiaComputerProperty
		: long
	{
		/// <summary>
		/// Unspecified property.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Value of this variable - JalderiaHardwareInfo[].
		/// </summary>
		Hardware = 1,

		/// <summary>
		/// Value of this variable - JalderiaSoftwareInfo[].
		/// </summary>
		Software = 2,

		/// <summary>
		/// Value of this variable - string (JALDERIA version number in "M.m.r" or "M.m.r.t" format).
		/// </summary>
		JalderiaVersion = 3,

		/// <summary>
		/// Value of this variable - string[].
		/// </summary>
		Components = 4,

		/// <summary>
		/// Value of this variable - JalderiaPartitionAlignmentInfo[].
		/// </summary>
		PartitionAlignment = 5,

		/// <summary>
		/// Value of this variable - string[].
		/// </summary>
		CustomValues = 6,

		/// <summary>
		/// Value of this variable - bool.
		/// </summary>
		RequireAlignment = 7,

		/// <summary>
		/// Value of this variable - string
		/// </summary>
		DistinguishedName = 8,

		/// <summary>
		/// Value of this variable - hash table.
		/// </summary>
		JalderiaPackagesVersions = 9,

		/// <summary>
		/// Domain distinguished name.
		/// </summary>
		DomainDescription = 10,
        RolesProperties = 11,
        DomainMachineDescription = 12,
        HardwareInfo = Hardware,
        PackageVersions = JalderiaPackagesVersions,
        PartitionAlignmentInfo = PartitionAlignment,
        ProductVersion = JalderiaVersion,
        SoftwareInfo = Software,
    }

	/// <summary>
	/// Only Id has an explicit value, so every other member is numbered by position: Name is 1,
	/// OsVersion is 2, and so on up to OnlineStatus at 13. Inserting or reordering members shifts
	/// every number after that point. JalderiaFieldType gives the type of each field's value.
	/// JalderiaReportFilterOperator gives the search operator, and members without it carry no operator.
	/// </summary>
	public enum JalderiaComputerReportProperty : long
	{
		[JalderiaFieldType(typeof(Guid))]
		Id = 0,
		[JalderiaReportFilterOperator(SearchFilterOperator.Beginning)]
		[JalderiaFieldType(typeof(string))]
		Name,
		[JalderiaReportFilterOperator(SearchFilterOperator.Contains)]
		[JalderiaFieldType(typeof(OsVersion))]
		OsVersion,
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		[JalderiaFieldType(typeof(JalderiaComputerRole))]
		Role,
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		[JalderiaFieldType(typeof(JalderiaComputerState))]
		State,
		[JalderiaFieldType(typeof(int))]
		PolicyCount,
		/// <summary>
		/// The value is an array of addresses, and it is filtered with the InSubnetDiapason
		/// operator.
		/// </summary>
		[JalderiaFieldType(typeof(JalderiaIpAddress[]))]
		[JalderiaReportFilterOperator(SearchFilterOperator.InSubnetDiapason)]
		IpAddresses,
		[JalderiaFieldType(typeof(int))]
		EventCount,
		[JalderiaFieldType(typeof(JalderiaEventType))]
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		EventStatus,
		[JalderiaFieldType(typeof(JalderiaPartitionAlignmentInfo[]))]
		PartitionAlignment,
		[JalderiaFieldType(typeof(bool))]
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		ProtectionStatus,
		/// <summary>
		/// This applies the same InSubnetDiapason operator as IpAddresses, but to a DateTime value.
		/// </summary>
		[JalderiaReportFilterOperator(SearchFilterOperator.InSubnetDiapason)]
		[JalderiaFieldType(typeof(DateTime))]
		LastBackupTime,
		/// <summary>
		/// This uses the same operator and value type as LastBackupTime.
		/// </summary>
		[JalderiaReportFilterOperator(SearchFilterOperator.InSubnetDiapason)]
		[JalderiaFieldType(typeof(DateTime))]
		LastReplicationTime,
		[JalderiaFieldType(typeof(bool))]
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		OnlineStatus,
	}

	/// <summary>
	/// Roles of computer.
	/// </summary>
	[Serializable]
	[Flags]
	public enum JalderiaComputerRole : long
	{
		/// <summary>
		/// Nothing.
		/// </summary>
		Nothing = 0,

		/// <summary>
		/// Backup server.
		/// </summary>
		[JalderiaComputerRoleNeverSleep]
		AdminServer = 1 << 0,

		/// <summary>
		/// Backup agent.
		/// </summary>
		Agent = 1 << 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaComputerRole.BackupServer}}
		/// </summary>
		[JalderiaComputerRoleNeverSleep]
		BackupServer = 1 << 2,

		/// <summary>
		/// Server is "INSTALLATION SERVER".
		/// </summary>
		InstallationServer = 1 << 3,

		/// <summary>
		/// Backup agent for ESX.
		/// </summary>
		EsxAgent = 1 << 4,

		/// <summary>
		/// PatApp module role.
		/// </summary>
		PatApp = 1 << 5,

		/// <summary>
		/// Agent is HotDiskMaster Volume module.
		/// </summary>
		HdmVolumeApp = 1 << 6,

		/// <summary>
		/// Server is ESX storage medium.
		/// </summary>
		EsxStorageMedium = 1 << 7,

		/// <summary>
		/// Agent is PRMVI Volume module (Volume agent for VMWare ESX).
		/// </summary>
		VimVolumeApp = 1 << 8,

		/// <summary>
		/// Server is ESX Bridge service.
		/// </summary>
		EsxBridge = 1 << 9,

		/// <summary>
		/// Server is remote storage medium.
		/// </summary>
		RemoteStorageMedium = 1 << 10,

		/// <summary>
		/// Application-aware backup client of Microsoft Exchange Server 2010.
		/// </summary>
		Exchange2K10App = 1 << 11,

		/// <summary>
		/// Application-aware backup client of Microsoft Exchange Server 2007.
		/// </summary>
		Exchange2K7App = 1 << 12,

		// Please do not add roles here between RecoveryEnvironment and 1L << 31!!!

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaComputerRole.RecoveryEnvironment}}
		/// </summary>
		RecoveryEnvironment = 1 << 13,

		/// <summary>
		/// OS Recovery boot media builder.
		/// </summary>
		BootMediaBuilder = 1 << 14,

		// There is no action at this moment to proceed this control.
		RecoverySuit = 1 << 15,

		/// <summary>
		/// Application-aware backup client of HyperV.
		/// </summary>
		HyperVApp = 1 << 16,

		/// <summary>
		/// Agent waking sleeping computer from stand by mode
		/// </summary>
		[JalderiaComputerRoleNeverSleep]
		WakeOnLanAssistant = 1 << 17,

		/// <summary>
		/// Computer is registered on tray application
		/// </summary>
		TrayApplication = 1 << 18,

		/// <summary>
		/// Computer is registered on user account with different visibility rights comparing to global Admin Server.
		/// </summary>
		SibStorage = 1 << 19,

		/// <summary>
		/// Server is removable ESX storage medium.
		/// </summary>
		RemovableStorageMedium = 1 << 20,

		/// <summary>
		/// Computer is NFS server.
		/// </summary>
		[JalderiaComputerRoleNeverSleep]
		NfsServer = 1 << 21,

		/// <summary>
		/// Server is HotDiskMaster Universal Imaging Module -based server.
		/// </summary>
		Uim = 1 << 22,

		/// <summary>
		/// Application-aware backup client of Microsoft SQL Server.
		/// </summary>
		SqlServerApp = 1 << 23,

		/// <summary>
		/// Server is HotDiskMaster GDI storage medium.
		/// </summary>
		GdiStorageMedium = 1 << 24,

		/// <summary>
		/// Server is "JALDERIA AUTHORITY".
		/// </summary>
		AuthorityServer = 1 << 25,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaComputerRole.SharePointApp}}
		/// </summary>
		SharePointApp = 1 << 26,

        /// <summary>
        /// $Description {{Jalderia.Common.JalderiaComputerRole.LinuxAgentApp}}
        /// </summary>
        LinuxAgentApp = 1 << 27,

		/// <summary>
		/// Should this machine be bept the run not the virtul appliance
		/// </summary>
		PhysicalAgent = 1 << 28,

        /// <summary>
        /// Server hosts web services.
        /// </summary>
        WebService = 1 << 29,

        /// <summary>
        /// Server is performing granular recovery.
        /// </summary>
        GranularRecovery = 1 << 30,
        
        /// <summary>
        /// Helper role for ISO selection
        /// </summary>
        Appliance = 1L << 31,

        /// <summary>
        /// Roles from bit 31 upward need the 1L literal. 1 &lt;&lt; 31 is a negative int, and it
        /// would sign-extend into all the upper bits once widened to long. This member takes bit
        /// 32, directly after Appliance at bit 31.
        /// </summary>
        ChangedFilesTracking = 1L << 32,
		None = Nothing,
        ServerRemoteManagementConsole = 0x200000000L,
        ClientConsole = 0x400000000L,
    }

	/// <summary>
	/// Possible states of computer in JALDERIA.
	/// NOTE: order of elements is important and should not be changed.
	/// </summary>
	[Serializable]
	[Flags]
	public enum JalderiaComputerState : long
	{
		/// <summary>
		/// Computer has been added, but its role is unknown.
		/// </summary>
		Unspecified = 0,

		/// <summary>
		/// Computer is waiting for role to be assigned.
		/// </summary>
		RolePending = 1 << 0,

		/// <summary>
		/// Computer had been assigned a role, but its partition alignment policy is pending.
		/// </summary>
		PartitionAlignmentPending = 1 << 1,

		/// <summary>
		/// Computer is available for Admin Server (it has non-zero IP address and responds).
		/// </summary>
		Online = 1 << 2,

		/// <summary>
		/// Computer exists in the directory but known to be removed.
		/// </summary>
		Removed = 1 << 3,

		/// <summary>
		/// Computer has been added over network (MaxAgent only).
		/// </summary>
		Enrolled = 1 << 4,

		/// <summary>
		/// Computer is active (it is not uninstalled or suspended).
		/// </summary>
		Active = 1 << 5,

		/// <summary>
		/// Machine name conflict with enrolled computer (computer is enrolled by another name).
		/// </summary>
		MachineNameConflicted = 1 << 6,

		/// <summary>
		/// Computer has been marked as pending for uninstallation.
		/// </summary>
		UninstallRequired = 1 << 7,

		/// <summary>
		/// Computer has been marked as pending for maintenance.
		/// </summary>
		MaintenancePending = 1 << 8,

		/// <summary>
		/// Computer has been marked as on maintenance.
		/// </summary>
		OnMaintenance = 1 << 9,

		/// <summary>
		/// Computer has been forced to be on maintenance.
		/// </summary>
		MaintenanceForced = 1 << 10,
        Ready = 0x800,
    }

	/// <summary>
	/// Disk size in bytes is totalSectors times sectorSize; for example, 2097152 sectors of 512
	/// bytes is 1073741824 bytes. The fields marked OptionalField let streams that lack them still
	/// deserialize, leaving them at their default values: false, and the zero value of the backing
	/// type.
	/// </summary>
	[Serializable]
	public struct JalderiaDataDiskParams
	{
		public ulong totalSectors;
		public uint sectorSize;
		public bool preallocated;
		public string fileNamePrefix;
		/// <summary>
		/// When this is absent from a serialized stream, it stays false.
		/// </summary>
		[OptionalField]
		public bool eagerlyZeroed;
		/// <summary>
		/// When this is absent from a serialized stream, it stays at the enum's zero value.
		/// </summary>
		[OptionalField]
		public Jalderia.Base.VMware.EsxDiskBackingType backingType;
	}

	[Serializable]
	public struct JalderiaDataFileParams
	{
		public ulong size;
	}

	/// <summary>
	/// These hold the same set of port fields as JalderiaComputerInfo, so the two are kept in step when
	/// a port kind is added.
	/// </summary>
	[Serializable]
	public struct JalderiaDefaultSettings
	{
		public int port;
		public int portSc;
		public int portAd;
		public int portIc;
		public int portIcSc;
		public int portIcAd;
		public int portTr;
	}

	/// <summary>
	/// Cylinders times heads times sectors gives the total sector count; for example, 1024 × 255 ×
	/// 63 = 16450560 sectors.
	/// </summary>
	[Serializable]
	public struct JalderiaDeviceGeometry
	{
		public ulong cylinders;
		public uint heads;
		public uint sectors;
	}

	/// <summary>
	/// This pairs a disk's size and sector size with its geometry.
	/// </summary>
	[Serializable]
	public struct JalderiaDeviceInfo
	{
		public uint diskN;
		public ulong size;
		public uint sectorSize;
		public JalderiaDeviceGeometry geometry;
		public string modelNumber;
	}

	/// <summary>
	/// Only ComputerCount has an explicit value, so the rest are numbered by position from 1 to 7.
	/// Each total is followed by a breakdown typed as a dictionary from a category to its count.
	/// </summary>
	public enum JalderiaDirectoryReportProperty : long
	{
		[JalderiaFieldType(typeof(int))]
		ComputerCount = 0,
		[JalderiaFieldType(typeof(Dictionary<JalderiaComputerRole, int>))]
		ComputerCountByRole,
		[JalderiaFieldType(typeof(int))]
		StorageCount,
		[JalderiaFieldType(typeof(Dictionary<JalderiaStorageMediumType, int>))]
		StorageCountByMediumType,
		[JalderiaFieldType(typeof(int))]
		PolicyCount,
		[JalderiaFieldType(typeof(Dictionary<JalderiaPolicyType, int>))]
		PolicyCountByPolicyType,
		[JalderiaFieldType(typeof(int))]
		RuleCount,
		[JalderiaFieldType(typeof(Dictionary<JalderiaPolicyRuleType, int>))]
		RuleCountByRuleType
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaDomainComputerCrawlingRule}}
	/// $IsDeprecated {{Use class Jalderia.ObjectModel.DomainComputerCrawling}}
	/// </summary>
	[Serializable]
	[Obsolete("Use class Jalderia.ObjectModel.DomainComputerCrawling", false)]
	public struct JalderiaDomainComputerCrawlingRule
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaDomainComputerCrawlingRule.container}}
		/// </summary>
		public string container;

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaDomainComputerCrawlingRule.recursive}}
		/// </summary>
		public bool recursive;

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaDomainComputerCrawlingRule.role}}
		/// </summary>
		public JalderiaComputerRole role;
	}

	/// <summary>
	/// This is marked obsolete and only wraps an array of connection endpoints.
	/// </summary>
	[Serializable]
	[Obsolete]
	public struct JalderiaEsxBackupAgentParams
	{
		public JalderiaEsxConnectionParams[] connectionParams;
	}

	/// <summary>
	/// This is marked obsolete in favour of Jalderia.ObjectModel.Directory.Endpoint.
	/// </summary>
	[Serializable]
    [Obsolete("Need use Jalderia.ObjectModel.Directory.Endpoint", false)]
	public struct JalderiaEsxConnectionParams
	{
		public string server;
		public int port;
	}

	/// <summary>
	/// deviceKey and changeId are kept together, one pair per disk.
	/// </summary>
	[Serializable]
	public struct JalderiaEsxDiskCbtParams
	{
		public int deviceKey;
		public string changeId;
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxGuestOs}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxGuestOs
		: int
	{
		/// <summary>
		/// otherGuest.
		/// </summary>
		otherGuest64 = 0,

		/// <summary>
		/// Linux64Guest.
		/// </summary>
		asianux3_64Guest = 1,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		asianux3Guest = 2,

		/// <summary>
		/// Linux3264Guest.
		/// </summary>
		asianux4_64Guest = 3,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		asianux4Guest = 4,

		/// <summary>
		/// Linux3264Guest.
		/// </summary>
		asianux5_64Guest = 5,

		/// <summary>
		/// Linux3264Guest.
		/// </summary>
		centos64Guest = 6,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		centosGuest = 7,

		/// <summary>
		/// Linux3264Guest.
		/// </summary>
		coreos64Guest = 8,

		/// <summary>
		/// DarwinGuest64.
		/// </summary>
		darwin10_64Guest = 9,

		/// <summary>
		/// DarwinGuest.
		/// </summary>
		darwin10Guest = 10,

		/// <summary>
		/// DarwinGuest64.
		/// </summary>
		darwin11_64Guest = 11,

		/// <summary>
		/// DarwinGuest.
		/// </summary>
		darwin11Guest = 12,

		/// <summary>
		///  DarwinGuest64.
		/// </summary>
		darwin12_64Guest = 13,

		/// <summary>
		/// DarwinGuest64.
		/// </summary>
		darwin13_64Guest = 14,

		/// <summary>
		/// DarwinGuest64.
		/// </summary>
		darwin14_64Guest = 15,

		/// <summary>
		/// DarwinGuest64.
		/// </summary>
		darwin64Guest = 16,

		/// <summary>
		/// DarwinGuest.
		/// </summary>
		darwinGuest = 17,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		debian4_64Guest = 18,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		debian4Guest = 19,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		debian5_64Guest = 20,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		debian5Guest = 21,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		debian6_64Guest = 22,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		debian6Guest = 23,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		debian7_64Guest = 24,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		debian7Guest = 25,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		debian8_64Guest = 26,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		debian8Guest = 27,

		/// <summary>
		/// DOSGuest.
		/// </summary>
		dosGuest = 28,

		/// <summary>
		/// EComStation2Guest.
		/// </summary>
		eComStation2Guest = 29,

		/// <summary>
		/// EComStationGuest.
		/// </summary>
		eComStationGuest = 30,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		fedora64Guest = 31,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		fedoraGuest = 32,

		/// <summary>
		/// FreeBsdGuest64.
		/// </summary>
		freebsd64Guest = 33,

		/// <summary>
		/// FreeBsdGuest.
		/// </summary>
		freebsdGuest = 34,

		/// <summary>
		/// GenericLinuxGuest.
		/// </summary>
		genericLinuxGuest = 35,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		mandrakeGuest = 36,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		mandriva64Guest = 37,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		mandrivaGuest = 38,

		/// <summary>
		/// NetWareGuest.
		/// </summary>
		netware4Guest = 39,

		/// <summary>
		/// NetWareGuest.
		/// </summary>
		netware5Guest = 40,

		/// <summary>
		/// NetWareGuest.
		/// </summary>
		netware6Guest = 41,

		/// <summary>
		/// OtherLinuxGuest64.
		/// </summary>
		nld9Guest = 42,

		/// <summary>
		/// NetWareGuest.
		/// </summary>
		oesGuest = 43,

		/// <summary>
		/// SCOGuest.
		/// </summary>
		openServer5Guest = 44,

		/// <summary>
		/// SCOGuest.
		/// </summary>
		openServer6Guest = 45,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		opensuse64Guest = 46,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		opensuseGuest = 47,

		/// <summary>
		/// OracleLinuxGuest64.
		/// </summary>
		oracleLinux64Guest = 48,

		/// <summary>
		/// OracleLinuxGuest.
		/// </summary>
		oracleLinuxGuest = 49,

		/// <summary>
		/// Os2Guest.
		/// </summary>
		os2Guest = 50,

		/// <summary>
		/// OtherLinuxGuest64.
		/// </summary>
		other24xLinux64Guest = 51,

		/// <summary>
		/// OtherLinuxGuest.
		/// </summary>
		other24xLinuxGuest = 52,

		/// <summary>
		/// OtherLinuxGuest64.
		/// </summary>
		other26xLinux64Guest = 53,

		/// <summary>
		/// OtherLinuxGuest.
		/// </summary>
		other26xLinuxGuest = 54,

		/// <summary>
		/// OtherLinuxGuest64.
		/// </summary>
		other3xLinux64Guest = 55,

		/// <summary>
		/// OtherLinuxGuest.
		/// </summary>
		other3xLinuxGuest = 56,

		/// <summary>
		/// OtherGuest.
		/// </summary>
		otherGuest = 57,

		/// <summary>
		/// OtherLinuxGuest64.
		/// </summary>
		otherLinux64Guest = 58,

		/// <summary>
		/// OtherLinusGuest.
		/// </summary>
		otherLinuxGuest = 59,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		redhatGuest = 60,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		rhel2Guest = 61,

		/// <summary>
		/// RedHatGuest64.
		/// </summary>
		rhel3_64Guest = 62,

		/// <summary>
		/// RedHatGuest.
		/// </summary>
		rhel3Guest = 63,

		/// <summary>
		/// RedHatGuest64.
		/// </summary>
		rhel4_64Guest = 64,

		/// <summary>
		/// RedHatGuest.
		/// </summary>
		rhel4Guest = 65,

		/// <summary>
		/// RedHatGuest64.
		/// </summary>
		rhel5_64Guest = 66,

		/// <summary>
		/// RedHatGuest.
		/// </summary>
		rhel5Guest = 67,

		/// <summary>
		/// RedHatGuest64.
		/// </summary>
		rhel6_64Guest = 68,

		/// <summary>
		/// RedHatGuest.
		/// </summary>
		rhel6Guest = 69,

		/// <summary>
		/// RedHatGuest64.
		/// </summary>
		rhel7_64Guest = 70,

		/// <summary>
		/// RedHatGuest.
		/// </summary>
		rhel7Guest = 71,

		/// <summary>
		/// SJDSGuest.
		/// </summary>
		sjdsGuest = 72,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		sles10_64Guest = 73,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		sles10Guest = 74,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		sles11_64Guest = 75,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		sles11Guest = 76,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		sles12_64Guest = 77,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		sles12Guest = 78,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		sles64Guest = 79,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		slesGuest = 80,

		/// <summary>
		/// Solaris10_64Guest.
		/// </summary>
		solaris10_64Guest = 81,

		/// <summary>
		/// Solaris10Guest.
		/// </summary>
		solaris10Guest = 82,

		/// <summary>
		/// Solaris10_64Guest.
		/// </summary>
		solaris11_64Guest = 83,

		/// <summary>
		/// Solaris6Guest.
		/// </summary>
		solaris6Guest = 84,

		/// <summary>
		/// SolarisGuest.
		/// </summary>
		solaris7Guest = 85,

		/// <summary>
		/// SolarisGuest.
		/// </summary>
		solaris8Guest = 86,

		/// <summary>
		/// SolarisGuest.
		/// </summary>
		solaris9Guest = 87,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		suse64Guest = 88,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		suseGuest = 89,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		turboLinux64Guest = 90,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		turboLinuxGuest = 91,

		/// <summary>
		/// LinuxGuest64.
		/// </summary>
		ubuntu64Guest = 92,

		/// <summary>
		/// LinuxGuest.
		/// </summary>
		ubuntuGuest = 93,

		/// <summary>
		/// UnixWare7Guest.
		/// </summary>
		unixWare7Guest = 94,

		/// <summary>
		/// VMKernel65Guest.
		/// </summary>
		vmkernel5Guest = 95,

		/// <summary>
		/// VMKernel65Guest.
		/// </summary>
		vmkernel6Guest = 96,

		/// <summary>
		/// VMKernel65Guest.
		/// </summary>
		vmkernelGuest = 97,

		/// <summary>
		/// Windows2000AdvServGuest.
		/// </summary>
		win2000AdvServGuest = 98,

		/// <summary>
		/// Windows2000ProGuest.
		/// </summary>
		win2000ProGuest = 99,

		/// <summary>
		/// Windows2000ServGuest.
		/// </summary>
		win2000ServGuest = 100,

		/// <summary>
		/// Windows31Guest.
		/// </summary>
		win31Guest = 101,

		/// <summary>
		/// Windows95Guest.
		/// </summary>
		win95Guest = 102,

		/// <summary>
		/// Windows98Guest.
		/// </summary>
		win98Guest = 103,

		/// <summary>
		/// Windows7_64Guest.
		/// </summary>
		windows7_64Guest = 104,

		/// <summary>
		/// Windows7Guest.
		/// </summary>
		windows7Guest = 105,

		/// <summary>
		/// Windows7Server64Guest.
		/// </summary>
		windows7Server64Guest = 106,

		/// <summary>
		/// Windows8_64Guest.
		/// </summary>
		windows8_64Guest = 107,

		/// <summary>
		/// Windows8Guest.
		/// </summary>
		windows8Guest = 108,

		/// <summary>
		/// Windows8Server64Guest.
		/// </summary>
		windows8Server64Guest = 109,

		/// <summary>
		/// Windows9_65Guest.
		/// </summary>
		windows9_64Guest = 110,

		/// <summary>
		/// Windows9Guest.
		/// </summary>
		windows9Guest = 111,

		/// <summary>
		/// Windows9Server65Guest.
		/// </summary>
		windows9Server64Guest = 112,

		/// <summary>
		/// WindowsHyperVGuest
		/// </summary>
		windowsHyperVGuest = 113,

		/// <summary>
		/// WindowsLonghorn65Guest.
		/// </summary>
		winLonghorn64Guest = 114,

		/// <summary>
		/// WindowsLonghornGuest.
		/// </summary>
		winLonghornGuest = 115,

		/// <summary>
		/// WindowsMyGuest.
		/// </summary>
		winMeGuest = 116,

		/// <summary>
		/// WindowsNetBusinessGuest.
		/// </summary>
		winNetBusinessGuest = 117,

		/// <summary>
		/// WindowsNetDatacenter65Guest.
		/// </summary>
		winNetDatacenter64Guest = 118,

		/// <summary>
		/// WindowsNetDatacenterGuest.
		/// </summary>
		winNetDatacenterGuest = 119,

		/// <summary>
		/// WindowsNetEnterprise65Guest.
		/// </summary>
		winNetEnterprise64Guest = 120,

		/// <summary>
		/// WindowsNetEnterpriseGuest.
		/// </summary>
		winNetEnterpriseGuest = 121,

		/// <summary>
		/// WindowsNetStandard65Guest.
		/// </summary>
		winNetStandard64Guest = 122,

		/// <summary>
		/// WindowsNetStandardGuest.
		/// </summary>
		winNetStandardGuest = 123,

		/// <summary>
		/// WindowsNetWebGuest.
		/// </summary>
		winNetWebGuest = 124,

		/// <summary>
		/// WindowsNTGuest.
		/// </summary>
		winNTGuest = 125,

		/// <summary>
		/// WindowsVista65Guest.
		/// </summary>
		winVista64Guest = 126,

		/// <summary>
		/// WindowsVistaGuest.
		/// </summary>
		winVistaGuest = 127,

		/// <summary>
		/// WindowsXPHomeGuest.
		/// </summary>
		winXPHomeGuest = 128,

		/// <summary>
		/// WindowsXPPro65Guest.
		/// </summary>
		winXPPro64Guest = 129,

		/// <summary>
		/// WindowsXPProGuest.
		/// </summary>
		winXPProGuest = 130
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxHostConnectionState}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxHostConnectionState
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxHostConnectionState.connected}}
		/// </summary>
		connected = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxHostConnectionState.disconnected}}
		/// </summary>
		disconnected = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxHostConnectionState.notResponding}}
		/// </summary>
		notResponding = 2
	}

	/// <summary>
	/// hostMorefIds lists the hosts this network is associated with.
	/// </summary>
	[Serializable]
	public struct JalderiaEsxNetwork
	{
		public string networkObjId;
		public string name;
		public string networkType;
		public string[] hostMorefIds;
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxServerType}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxServerType
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxServerType.VirtualCenter}}
		/// </summary>
		VirtualCenter = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxServerType.HostAgent}}
		/// </summary>
		HostAgent = 1
	}

	/// <summary>
	/// The fields marked OptionalField may be missing from older serialized data and then stay null
	/// or default.
	/// </summary>
	[Serializable]
	public struct JalderiaEsxStorageProperies
	{
		public string hostPath;
		public string resourcePoolPath;
		public string vmFolderPath;
		/// <summary>
		/// When this is missing from serialized data, it stays null.
		/// </summary>
		[OptionalField]
		public string advancedTransportModes;
		/// <summary>
		/// When this is missing from serialized data, it stays at its default value.
		/// </summary>
		[OptionalField]
		public Jalderia.Base.VMware.DiskOpenRetryParams diskOpenRetryParams;
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskAllocationType}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxVirtualDiskAllocationType
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskAllocationType.unknownAllocationType}}
		/// </summary>
		unknown = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskAllocationType.thinAllocationType}}
		/// </summary>
		thin = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskAllocationType.thickAllocationType}}
		/// </summary>
		thick = 2
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskBackingType}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxVirtualDiskBackingType
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskBackingType.VirtualDiskFlatVer2BackingInfo}}
		/// </summary>
		VirtualDiskFlatVer2BackingInfo = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskBackingType.VirtualDiskSparseVer2BackingInfo}}
		/// </summary>
		VirtualDiskSparseVer2BackingInfo = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskBackingType.VirtualDiskRawDiskVer2BackingInfo}}
		/// </summary>
		VirtualDiskRawDiskVer2BackingInfo = 2,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskBackingType.VirtualDiskRawDiskMappingVer1BackingInfo}}
		/// </summary>
		VirtualDiskRawDiskMappingVer1BackingInfo = 3
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskScrubbingType}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxVirtualDiskScrubbingType
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskScrubbingType.unknown}}
		/// </summary>
		unknown = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskScrubbingType.lazy}}
		/// </summary>
		lazy = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVirtualDiskScrubbingType.eager}}
		/// </summary>
		eager = 2
	}

	/// <summary>
	/// The documented minimum version for firmware is 3.0.8.
	/// </summary>
	[Serializable]
	public struct JalderiaEsxVmConfigParams
	{
		public int memoryMb;
		public int processorCount;
		public string[] networks;
		public JalderiaEsxGuestOs guestOs;
		/// <summary>
		/// $MinVersion {{Jalderia.Common.JalderiaEsxVmConfigParams.firmware}} 3.0.8
		/// </summary>
		public Jalderia.Base.VMware.EsxFirmwareType firmware;
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxVmConnectionState
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState.connected}}
		/// </summary>
		connected = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState.disconnected}}
		/// </summary>
		disconnected = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState.inaccessible}}
		/// </summary>
		inaccessible = 2,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState.invalid}}
		/// </summary>
		invalid = 3,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmConnectionState.orphaned}}
		/// </summary>
		orphaned = 4
	}

	/// <summary>
	/// Capacity and free space are signed longs.
	/// </summary>
	[Serializable]
	public struct JalderiaEsxVmGuestDiskInfo
	{
		public long capacity;
		public string diskPath;
		public long freeSpace;
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVmPowerState}}
	/// </summary>
	[Serializable]
	public enum JalderiaEsxVmPowerState
		: int
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmPowerState.poweredOff}}
		/// </summary>
		poweredOff = 0,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmPowerState.poweredOn}}
		/// </summary>
		poweredOn = 1,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmPowerState.suspended}}
		/// </summary>
		suspended = 2
	}

	/// <summary>
	/// $Description {{Jalderia.Common.JalderiaEsxVmProtectionRule}}
	/// $IsDeprecated {{Use StraightBackupModifier instance}}
	/// </summary>
	[Serializable]
	[Obsolete]
	public struct JalderiaEsxVmProtectionRule
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmProtectionRule.itemPath}}
		/// </summary>
		public string[] itemPath;

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmProtectionRule.incrementType}}
		/// </summary>
		public JalderiaIncrementType incrementType;

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmProtectionRule.cbtBitmapMode}}
		/// $IsDeprecated {{This field is deprecated. Use corresponding field in class Jalderia.Core.Policies.Modifiers.StraightBackupModifier.}}
		/// </summary>
		[Obsolete]
		[OptionalField]
		public CbtBitmapMode cbtBitmapMode;

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEsxVmProtectionRule.scriptBody}}
		/// $MinVersion {{Jalderia.Common.JalderiaEsxVmProtectionRule.scriptBody}} 3.0.8
		/// </summary>
		[OptionalField]
		public string scriptBody;
	}

	/// <summary>
	/// Only InstanceUuid has an explicit value, so Name is 1 and so on up to PartitionAlignment at
	/// 5. Reordering the members changes their numbers.
	/// </summary>
	public enum JalderiaEsxVmReportProperty : long
	{
		[JalderiaFieldType(typeof(string))]
		InstanceUuid = 0,
		[JalderiaReportFilterOperator(SearchFilterOperator.Beginning)]
		[JalderiaFieldType(typeof(string))]
		Name,
		[JalderiaFieldType(typeof(string[]))]
		vmPath,
		/// <summary>
		/// Power state is typed as a string here, not as JalderiaEsxVmPowerState.
		/// </summary>
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		[JalderiaFieldType(typeof(string))]
		PowerState,
		/// <summary>
		/// Guest OS is typed as a string here, not as JalderiaEsxGuestOs.
		/// </summary>
		[JalderiaReportFilterOperator(SearchFilterOperator.Equals)]
		[JalderiaFieldType(typeof(string))]
		GuestOs,
		[JalderiaFieldType(typeof(JalderiaPartitionAlignmentInfo[]))]
		PartitionAlignment
	}

	/// <summary>
	/// This is not a flags enum. Each value is a plain field index, numbered contiguously from 0x00
	/// to 0x15, so a new field should take the next unused number rather than a bit.
	/// </summary>
	[Serializable]
	public enum JalderiaEventField : ulong
	{
		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.EventOid}}
		/// </summary>
		EventOid = 0x00,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.EventId}}
		/// </summary>
		EventId = 0x01,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.Type}}
		/// </summary>
		Type = 0x02,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.Severity}}
		/// </summary>
		Severity = 0x03,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.CreationTime}}
		/// </summary>
		CreationTime = 0x04,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.SourceComputerName}}
		/// </summary>
		SourceComputerName = 0x05,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.TargetComputerName}}
		/// </summary>
		TargetComputerName = 0x06,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.PolicyName}}
		/// </summary>
		PolicyName = 0x07,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.ComponentFlag}}
		/// </summary>
		ComponentFlag = 0x08,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.ThreadId}}
		/// </summary>
		ThreadId = 0x09,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.HasAttachment}}
		/// </summary>
		HasAttachment = 0x0A,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.Message}}
		/// </summary>
		Message = 0x0B,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.Data}}
		/// </summary>
		Data = 0x0C,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.TargetComputerId}}
		/// </summary>
		TargetComputerId = 0x0D,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.SourceComputerId}}
		/// </summary>
		SourceComputerId = 0x0E,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.PolicyId}}
		/// </summary>
		PolicyId = 0x0F,

		/// <summary>
		/// $Description {{Jalderia.Common.JalderiaEventField.ComponentSource}}
		/// </summary>
		ComponentSource = 0x10,

		/// <summary>
		/// This continues the contiguous numbering after ComponentSource (0x10). Changing an
		/// existing value would renumber a field that other code may already refer to by number.
		/// </summary>
		TaskTimingBinary = 0x11,

		/// <summary>
		/// This takes the next number in sequence after TaskTimingBinary.
		/// </summary>
		StorageName = 0x12,

		/// <summary>
		/// This takes the next number in sequence after StorageName.
		/// </summary>
		StorageId = 0x13,

		/// <summary>
		/// This takes the next number in sequence after StorageId.
		/// </summary>
		TaskId =0x14,

        ///<summary>
        /// Only for optimization
        /// </summary>
        IdentityName = 0x15,
        AgentId = 22,
        TaskTiming = 23,
        ComponentId = 24,
    }

	/// <summary>
	/// $Description {{Event handler.}}
	/// </summary>
	/// <param name="eventInfo">$Description {{Event source information.}}</param>
	public delegate void JalderiaEventHandler(JalderiaEventInfo eventInfo);
}
