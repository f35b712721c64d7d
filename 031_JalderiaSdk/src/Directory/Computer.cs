using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel;
using Jalderia.ObjectModel.ComputerEnvironment;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Directory.Roles;
using Jalderia.Sdk.FileSystem;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Tasks;
using Task = Jalderia.Sdk.Tasks.Task;
using ComputerRole = Jalderia.Sdk.Directory.Roles.ComputerRole;

namespace Jalderia.Sdk.Directory
{

	/// <summary>
	/// Represents JALDERIA computer object
	/// </summary>
	public sealed class Computer : DirectoryObject
	{
		#region Private members

		private IJalderiaComponentManager componentManager;
		private JalderiaComputerInfo computerInfo;
		private ComputerEventCollection events;
		private HardwareInfo hardware;
		private MetaItemNavigator metaItemNavigator;
		private PartitionAlignmentInfo partitionAlignment;
		private ComputerPolicyCollection policies;
		private ComputerRoleCollection roles;
		private SoftwareInfo software;

		#endregion

		#region Constructors

		static Computer()
		{
			InfrastructureObservableObject.AddRaisedProperties(typeof(Computer));
		}

		/// <summary>
		/// Creates computer object associated with the specified SDK infrastructure
		/// </summary>
		/// <param name="infrastructure">Specifies SDK infrastructure</param>
		public Computer(Infrastructure infrastructure)
			: base(infrastructure)
		{
			// A computer created from scratch starts with the agent role, which Add requires.
			Roles.Add(new PhysicalAgentRole());
		}

		/// <summary>
		/// Creates computer object associated with the specified SDK infrastructure and internal computer object
		/// </summary>
		/// <param name="infrastructure">Specifies SDK infrastructure</param>
		/// <param name="computerInfo">Internal computer object</param>
		internal Computer(Infrastructure infrastructure, JalderiaComputerInfo computerInfo)
			: base(infrastructure)
		{
			ComputerInfo = computerInfo;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets computer address, which is used for connection,
		/// address can be IP-address, host name
		/// </summary>
		[RaisedProperty]
		public string Address
		{
			get
			{
				lock (SyncRoot)
				{
					return ComputerInfo.address;
				}
			}
			set
			{
				// An empty or whitespace address is rejected here, so Add can rely on one being
				// present.
				if (string.IsNullOrWhiteSpace(value))
				{
					throw new ArgumentNullException("address");
				}
				lock (SyncRoot)
				{
					computerInfo.address = value;
					// The first address set also becomes the machine name when no name exists.
					// Later address changes leave the name as it is.
					if (string.IsNullOrWhiteSpace(computerInfo.machineName))
						computerInfo.machineName = value;
					IsDirty = true;
				}
				NotifyPropertyChanged("Address");
			}
		}

		/// <summary>
		/// Gets computer creation time
		/// </summary>
		public DateTime CreationTime
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.creationTime;
				}
			}
		}

		/// <summary>
		/// Gets computer object distinguished name
		/// </summary>
		public string DistinguishedName
		{
			get
			{
				lock (SyncRoot)
					return
						(string) computerInfo.properties[(JalderiaComputerProperty.DistinguishedName).ToString()];
			}
		}

		/// <summary>
		/// Gets computer domain description string
		/// </summary>
		public string DomainDescription
		{
			get
			{
				lock (SyncRoot)
					return
						(string) computerInfo.properties[(JalderiaComputerProperty.DomainMachineDescription).ToString()];
			}
		}

		/// <summary>
		/// Gets collection of computer events
		/// </summary>
		[RaisedProperty]
		public ComputerEventCollection Events
		{
			get
			{
				lock (SyncRoot)
				{
					if (events == null)
						events = new ComputerEventCollection(this);
					return events;
				}
			}
		}

		/// <summary>
		/// Gets a flag indicates computer replica status
		/// </summary>
		[RaisedProperty]
		public JalderiaComponentFlag FinalReplicaStatus
		{
			get
			{
				lock (SyncRoot)
					return computerInfo.FinalReplicaStatus;
			}
		}

		/// <summary>
		/// Gets computer final replica time
		/// </summary>
		[RaisedProperty]
		public DateTime? FinalReplicaTime
		{
			get
			{
				lock (SyncRoot)
					return computerInfo.FinalReplicaTime;
			}
		}

		/// <summary>
		/// Gets computer hardware configuration
		/// </summary>
		[RaisedProperty]
		public ComputerHardwareInfo Hardware
		{
			get
			{
				lock (SyncRoot)
				{
					// The converted hardware info is cached on first read and cleared when the
					// computer info is replaced. Each call returns a new SDK copy built from the cache.
					if (hardware == null && computerInfo.properties != null &&
					    computerInfo.properties.ContainsKey((JalderiaComputerProperty.HardwareInfo).ToString()))
					{
						hardware =
							JalderiaConverter.Info2HardwareInfo(
								(JalderiaHardwareInfo)
								computerInfo.properties[(JalderiaComputerProperty.HardwareInfo).ToString()]);
					}
					ComputerHardwareInfo res = hardware == null
					                           	? null
					                           	: new ComputerHardwareInfo
					                           	  {
					                           	  	AllIp = hardware.AllIP,
					                           	  	CpuCount = hardware.CpuCount,
					                           	  	CpuSpeed = hardware.CpuSpeed,
					                           	  	CpuType = hardware.CpuType,
					                           	  	Mbsn = hardware.Mbsn,
					                           	  	RamSize = hardware.RamSize,
					                           	  	Networks = NetworkInfosToSdk(hardware.Networks),
					                           	  	Volumes = VolumeInfosToSdk(hardware.Volumes),
					                           	  };
					return res;
				}
			}
		}

		/// <summary>
		/// Gets computer identifier
		/// </summary>
		[RaisedProperty]
		public Guid Id
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.id;
				}
			}
		}

		/// <summary>
		/// Gets or sets Is dirty state of the Object
		/// </summary>
		public override bool IsDirty
		{
			// The object counts as dirty when its own fields have changed, when the role
			// collection has changed, or when any single role has changed.
			get { return base.IsDirty || Roles.IsDirty || Roles.Any(role => role.IsDirty); }
			protected set { base.IsDirty = value; }
		}

		/// <summary>
		/// Gets computer file system host name
		/// </summary>
		[RaisedProperty]
		public string MachineName
		{
			get
			{
				lock (SyncRoot)
					return computerInfo.machineName;
			}
		}

		/// <summary>
		/// Gets cluster name from Computer Properties.
		/// </summary>
		public string ClusterName
		{
			get
			{
				lock (SyncRoot)
					return computerInfo.clusterName;
			}
		}

		/// <summary>
		/// Gets the Meta Item Navigator
		/// </summary>
		[RaisedProperty]
		public MetaItemNavigator MetaItemNavigator
		{
			// Double-checked creation: the lock is taken only while the navigator is still null.
			get
			{
				if (metaItemNavigator == null)
				{
					lock (SyncRoot)
					{
						if (metaItemNavigator == null)
						{
							metaItemNavigator = new MetaItemNavigator(this);
						}
					}
				}

				return metaItemNavigator;
			}
		}

		/// <summary>
		/// Gets computer modification time
		/// </summary>
		[RaisedProperty]
		public DateTime ModificationTime
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.modificationTime;
				}
			}
		}

		/// <summary>
		/// Gets computer packages versions
		/// </summary>
		[RaisedProperty]
		public IDictionary<Guid, Version> PackagesVersions
		{
			get
			{
				lock (SyncRoot)
					return GetPackageVersions((Hashtable)
					                          computerInfo.properties[(JalderiaComputerProperty.PackageVersions).ToString()]);
			}
		}

		/// <summary>
		/// Gets computer partition alignment status
		/// </summary>
		[RaisedProperty]
		public PartitionAlignmentInfo PartitionAlignment
		{
			get
			{
				lock (SyncRoot)
				{
					if (partitionAlignment == null && computerInfo.properties != null &&
					    computerInfo.properties.ContainsKey((JalderiaComputerProperty.PartitionAlignmentInfo).ToString()))
					{
						partitionAlignment =
							JalderiaConverter.Info2PartitionAlignmentInfo(
								(JalderiaPartitionAlignmentInfo)
								computerInfo.properties[(JalderiaComputerProperty.PartitionAlignmentInfo).ToString()]);
					}
					return partitionAlignment;
				}
			}
		}

		/// <summary>
		/// Gets computer policies
		/// </summary>
		[RaisedProperty]
		public ComputerPolicyCollection Policies
		{
			get
			{
				lock (SyncRoot)
				{
					if (policies == null)
						policies = new ComputerPolicyCollection(this);
					return policies;
				}
			}
		}

		/// <summary>
		/// Gets or sets the computer main agent port
		/// </summary>
		[RaisedProperty]
		public int Port
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.port;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					// The object is marked dirty only on a real change, but the change
					// notification is raised on every set.
					if (computerInfo.port != value)
					{
						computerInfo.port = value;
						IsDirty = true;
					}
				}
				NotifyPropertyChanged("Port");
			}
		}

		/// <summary>
		/// Gets or sets computer imaging agent port
		/// </summary>
		[RaisedProperty]
		public int PortIc
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.portIc;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					if (computerInfo.portIc != value)
					{
						computerInfo.portIc = value;
						IsDirty = true;
					}
				}
				NotifyPropertyChanged("PortIc");
			}
		}
		/// <summary>
		/// Gets or sets computer imaging server port (if imaging agent is not installed on the ImagingStation computer)
		/// </summary>
		[RaisedProperty]
		public int PortIcSc
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.portIcSc;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					if (computerInfo.portIcSc != value)
					{
						computerInfo.portIcSc = value;
						IsDirty = true;
					}
				}
				NotifyPropertyChanged("PortIcSc");
			}
		}

	    /// <summary>
	    /// Gets or sets computer imaging server port (if imaging agent is not installed on the ImagingStation computer)
	    /// </summary>
	    public int PortIcAd
	    {
	        get
	        {
	            lock (SyncRoot)
	            {
	                return computerInfo.portIcAd;
	            }
	        }
	        set
	        {
	            lock (SyncRoot)
	            {
	                if (computerInfo.portIcAd != value)
	                {
	                    computerInfo.portIcAd = value;
                        IsDirty = true;
	                }
	            }
	        }
	    }

		/// <summary>
		/// Gets or sets computer directory server port (if main agent is not installed on the AdminServer computer)
		/// </summary>
		[RaisedProperty]
		public int PortSc
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.portSc;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					if (computerInfo.portSc != value)
					{
						computerInfo.portSc = value;
						IsDirty = true;
					}
				}
				NotifyPropertyChanged("PortSc");
			}
		}

	    /// <summary>
	    /// Gets or sets computer directory server port (if main agent is not installed on the AdminServer computer)
	    /// </summary>
	    public int PortAd
	    {
	        get
	        {
	            lock (SyncRoot)
	            {
	                return computerInfo.portAd;
	            }
	        }
	        set
	        {
	            lock (SyncRoot)
	            {
	                if (computerInfo.portAd != value)
	                {
	                    computerInfo.portAd = value;
                        IsDirty = true;
	                }
	            }
	        }
	    }

		/// <summary>
		/// Gets or sets computer transport mid-point port
		/// </summary>
		[RaisedProperty]
		public int PortTr
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.portTr;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					if (computerInfo.portTr != value)
					{
						computerInfo.portTr = value;
						IsDirty = true;
					}
				}
				NotifyPropertyChanged("PortTr");
			}
		}

		/// <summary>
		/// Gets computer jalderia version
		/// </summary>
		[RaisedProperty]
		public Version JalderiaVersion
		{
			get
			{
				lock (SyncRoot)
					return (Version) computerInfo.properties[(JalderiaComputerProperty.ProductVersion).ToString()];
			}
		}

		/// <summary>
		/// Gets computer replica time
		/// </summary>
		[RaisedProperty]
		public DateTime? ReplicaTime
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.replicaTime;
				}
			}
		}

		/// <summary>
		/// Gets a flag indicates that computer requires disk partition alignment
		/// </summary>
		[RaisedProperty]
		public bool? RequireAlignment
		{
			get
			{
				lock (SyncRoot)
				{
					// Returns null when the property is absent, so "unknown" stays distinct from
					// false.
					return computerInfo.properties != null &&
					       computerInfo.properties.ContainsKey(
					       	(JalderiaComputerProperty.RequireAlignment).ToString())
					       	? ((bool?) (bool)
					       	   computerInfo.properties[(JalderiaComputerProperty.RequireAlignment).ToString()])
					       	: null;
				}
			}
		}

		/// <summary>
		/// Gets computer roles
		/// </summary>
		[RaisedProperty]
		public ComputerRoleCollection Roles
		{
			get
			{
				lock (SyncRoot)
				{
					if (roles == null)
						roles = new ComputerRoleCollection(this);
					return roles;
				}
			}
		}

		/// <summary>
		/// Gets computer software configuration
		/// </summary>
		[RaisedProperty]
		public ComputerSoftwareInfo Software
		{
			get
			{
				lock (SyncRoot)
				{
					if (software == null && computerInfo.properties != null &&
					    computerInfo.properties.ContainsKey((JalderiaComputerProperty.SoftwareInfo).ToString()))
					{
						software =
							JalderiaConverter.Info2SoftwareInfo(
								(JalderiaSoftwareInfo)
								computerInfo.properties[(JalderiaComputerProperty.SoftwareInfo).ToString()]);
					}
					ComputerSoftwareInfo res = software == null
					                           	? null
					                           	: new ComputerSoftwareInfo()
					                           	  {
					                           	  	Domain = software.Domain,
					                           	  	Is64BitOperatingSystem = software.Is64BitOperatingSystem,
					                           	  	IsRecoveryEnvironment = software.IsRecoveryEnvironment,
					                           	  	IsWorkStation = software.IsWorkStation,
					                           	  	LogPath = software.LogPath,
					                           	  	MachineDescription = software.MachineDescription,
					                           	  	OperatingSystem = software.OperatingSystem,
					                           	  	OsVersion = software.OsVersion,
					                           	  	TimeZoneInfo = software.TimeZoneInfo,
					                           	  	Workgroup = software.Workgroup,
					                           	  	Applications = ApplicationInfosToSdk(software.Applications),
					                           	  };
					return res;
				}
			}
		}

		/// <summary>
		/// Gets computer state
		/// </summary>
		[RaisedProperty]
		public JalderiaComputerState State
		{
			get
			{
				lock (SyncRoot)
				{
					return computerInfo.state;
				}
			}
		}

		#endregion

		#region Internal Properties

		/// <summary>
		/// Gets the component manager object for this computer
		/// </summary>
		internal IJalderiaComponentManager ComponentManager
		{
			get
			{
				if (componentManager == null)
				{
					lock (SyncRoot)
					{
						if (componentManager == null)
						{
							// The component manager is fetched once by Id and cached. It is
							// created lazily because the Id exists only after the computer is
							// registered.
							componentManager = Infrastructure.ComputerManager.GetComponentManager(Id);
						}
					}
				}
				return componentManager;
			}
		}

		/// <summary>
		/// The role flags of the computer's info, from which its role collection is built.
		/// </summary>
		internal JalderiaComputerRole RoleFlags
		{
			get { return computerInfo.role; }
		}

		internal JalderiaComputerInfo ComputerInfo
		{
			get
			{
				lock (SyncRoot)
				{
					// Reading ComputerInfo first folds pending role changes into the role flags
					// and role properties, so that every caller that sends it to the directory
					// sends the current roles.
					if (Roles.IsDirty)
						UpdateRoles();
					return computerInfo;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					// Swapping the info drops the cached role, policy and event collections so
					// they rebuild from the new data. Raised properties are then notified, and the
					// object counts as clean.
					computerInfo = value;
					roles = null;
					policies = null;
					events = null;
					hardware = null;
					software = null;
					partitionAlignment = null;
					NotifyChangedProperties();
					IsDirty = false;
				}
			}
		}

		#endregion

        #region Public Methods

        /// <summary>
        /// Gets or sets computer certificate ID.
        /// </summary>
        public string CertificateId
	    {
	        get 
            { 
                lock (SyncRoot) 
                    return ComputerInfo.CertificateId; 
            }
	        set 
            {
                lock (SyncRoot) 
                { 
                    computerInfo.CertificateId = value;
                    IsDirty = true;
                } 
                NotifyPropertyChanged("CertificateId");
            }
	    }

	    /// <summary>
		/// Clears any pending restart or refresh state on the computer
		/// </summary>
		public void ClearPendingState()
		{
			lock (SyncRoot)
			{
				// The state returned by the server is stored as the new local state.
				computerInfo.state = Infrastructure.ComputerManager.SetComputerState(Id, JalderiaComputerState.Ready, true);
			}
		}

		#region Logs Collection

		/// <summary>
		/// Collects Diagnostic Logs for the Computer
		/// </summary>
		/// <param name="startTime">Filter value for the log start time</param>
		/// <param name="endTime">Filter value for the log end time</param>
		/// <param name="taskResult">Diagnostic Logs result object</param>
		/// <param name="resultStream">Log result file stream</param>
		/// <returns>true if operation succeeds</returns>
		public bool CollectDiagnostics(DateTime startTime, DateTime endTime, out object taskResult, out Stream resultStream)
		{
			// Both out values start as null so that every failure path returns false with no
			// result attached.
			taskResult = null;
			resultStream = null;
			try
			{
			// Create Diagnostic Policy and a Task
			var policy = new LogsCollectorPolicy(Infrastructure) { CollectFromComputer = this, FromDate = startTime, ToDate = endTime };
			policy.Computers.Add(Infrastructure.Computers.AdminServer);

			// Create the task and get the taskmanager.
			Task task = Task.Create(policy);
			ITaskManager taskManager = (ITaskManager)ComponentManager.GetComponent(JalderiaComponentFlag.Task);

			// get the subtask and get the task Id.
			task.Refresh();
			Task subTask = task.GetSubtasks().First();
			subTask.Refresh();

			// Waits the main task to go to a final state like success or fail.
			if (!subTask.State.HasFlag(TaskState.InProcess))
			{
				do
					subTask.Refresh();
				while (!subTask.State.HasFlag(TaskState.Completed) && !subTask.State.HasFlag(TaskState.InProcess));
			}

			// wait the subtask till the end the process.
			// cannot see any events in the task, so we just leave at this point the 
			// conversion to work normaly for the big files..
			// Do not change the 60 sec value..can cause the process to fail !!
			bool taskDone;
			// Waits in 60-second slices with no overall limit. This method returns only when the
			// task finishes or an exception is thrown.
			do
			{
				taskDone = taskManager.WaitTask(subTask.ObjectModelTask.Id, 60000);
			}
			while (!taskDone);

			// Refreshes the parent task because its result status is read from the parent, not
			// from the subtask that was waited on.
			task.Refresh();
			// Check the task result to access the files..
			if (task.ResultStatus == ResultStatus.Success)
			{
				// accress each subtask and put the result, the FileInfo into the task.

				taskResult = task.GetSubtasks().First().GetResults();
				// The result object is disposable and owns the stream. The path-based overload
				// disposes both once the file is written.
				resultStream = (Stream)((ITaskResultData)taskResult).Value;
			}
			else
			{
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "Task {0} completed with {0} result. See events to get more information", task.ObjectModelTask.Id);
				return false;
			}
			}
			catch (Exception ex)
			{
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "Cannot collect logs for computer {0}, error {1} : {2}", Id, ex.Message, ex.StackTrace);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copy a Stream to another directly using a buffer
		/// </summary>
		/// <param name="sourceStream">Source Stream that will be copied</param>
		/// <param name="destinationStream">Destination Stream that will copy the source</param>
		/// <param name="bufferLenght">Value that will set the size of the buffer and the number of bytes copied each cycle</param>
		private void CopyStream(Stream sourceStream, Stream destinationStream, long bufferLenght)
		{
			// A zero length would allocate an empty buffer and every read would return nothing, so
			// it is refused. The cast to int in the read call assumes the length already fits in
			// an int, which the caller ensures.
			if (bufferLenght == 0)
			{
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "Value for buffer length cannot be selected 0");
				throw new ArgumentOutOfRangeException("Value for buffer length cannot be selected 0");
			}
			byte[] buffer = new byte[bufferLenght];
			int bytesRead;
			// The loop stops only on a zero-byte read, so partial reads before the end are copied
			// in full.
			do
			{
				bytesRead = sourceStream.Read(buffer, 0, (int)bufferLenght);
				if (bytesRead == 0) break;
				destinationStream.Write(buffer, 0, bytesRead);
			}
			while (bytesRead > 0);
		}

		/// <summary>
		/// Collects Diagnostic Logs for the Computer
		/// </summary>
		/// <param name="startTime">Filter value for the log start time</param>
		/// <param name="endTime">Filter value for the log end time</param>
		/// <param name="logsPath">Path where the collected logs will be stored</param>
		/// <returns>true if operation succeeds</returns>
		public bool CollectDiagnostics(DateTime startTime, DateTime endTime, string logsPath)
		{
			Stream resultStream;
			object taskResult = null;
			try
			{
			// Create a Variable for the result and check the result stream condition
			bool result = CollectDiagnostics(startTime, endTime, out taskResult, out resultStream);
			if (result == false)
				return false;
			else
			{
				if (resultStream == null)
					return false;
                // all this to fraction the streamsize for buffer size, this way File Creation can work perfectly with the exact buffer size and the exact stream size.
                // for example using a buffer stream size of 6 billion of bytes(6 GB) could exception the File stream, caused by a OutOfMemory Exception..

				Stream logCollection = resultStream;
				try
				{
					long partitionSize = resultStream.Length;
					int bufferLenght;
					while (true)
					{
						try
						{
							// Shrinks the buffer size by halving until it fits in an int, e.g. a
							// length of 6,000,000,000 becomes 3,000,000,000 and then
							// 1,500,000,000. The OverflowException from the checked cast ends each
							// round, so a length already within int range is taken as it is.
							bufferLenght = checked((int)partitionSize);
							break;
						}
						catch (OverflowException)
						{
							partitionSize = partitionSize / 2;
						}
					}
					long exceptionCounter = 0;
					string filePath;
					int files_no = 0;
					do
					{
						// Picks the first free name in logsPath: MachineName.zip first, then
						// MachineName(1).zip, MachineName(2).zip and so on. An existing zip is
						// never overwritten by this loop.
						filePath = string.Format("{0}\\{1}{2}.zip", logsPath, MachineName, files_no == 0 ? string.Empty : string.Format("({0})", files_no));
						files_no++;
					}
					while (File.Exists(filePath)); // verify many files names

					while (true)
					{
						using (FileStream outputStream = File.Create(filePath, bufferLenght))
						{
							try
							{
								// Copies with chunks of partitionSize bytes. On
								// OutOfMemoryException the chunk and the file buffer are halved,
								// the source is rewound to position 0 and the copy starts over
								// into a freshly created file at the same path.
								CopyStream(resultStream, outputStream, partitionSize);
								break;
							}
							catch (OutOfMemoryException exc)
							{
								exceptionCounter += 1;
								partitionSize = partitionSize / 2;
								bufferLenght = bufferLenght / 2;
								resultStream.Flush();
								// The retry needs a seekable result stream, because the copy
								// restarts from the first byte.
								resultStream.Position = 0;
								Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning, "Cannot collect logs for computer {0}, error {1} : {2}", Id, exc.Message, exc.StackTrace);
								Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "Attempt #{0} :: Buffer size and Stream Lenght reduced by half to {1}", exceptionCounter, bufferLenght);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "Cannot collect logs for computer {0}, error {1} : {2}", Id, ex.Message, ex.StackTrace);
					return false;
				}
				finally
				{
					// The result stream is disposed on every path, including early failure. The
					// task result is disposed separately in the outer finally.
					if (logCollection != null)
					{
						logCollection.Dispose();
					}
				}
			}
			}
			finally
			{
				if (taskResult != null)
				{
					((IDisposable)taskResult).Dispose();
				}
			}
			return true;
		}

		#endregion

		#region Discovery

		/// <summary>
		/// Gets the local drive infos
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IDriveInfo> GetLocalDrives()
		{
			var env = (IComputerEnvironment)ComponentManager.GetComponent(JalderiaComponentFlag.ComputerEnvironment);
			if (env == null)
			{
				throw new ApplicationException(string.Format("Failed to get the IComputerEnvironment on computer '{0}'", Address));
			}

			var items = new List<IDriveInfo>();
			var browser = env.GetFileSystemBrowser();
			foreach (LocationItemInfo di in browser.EnumItems(new string[0]))
			{
				items.Add(new FSDriveInfo(di as Jalderia.ObjectModel.ComputerEnvironment.DriveInfo, browser));
			}

			return items;
		}

		/// <summary>
		/// Gets the network container infos
		/// </summary>
		/// <returns></returns>
		public IEnumerable<INetworkContainerInfo> GetNetworkContainers()
		{
			var env = (IComputerEnvironment)ComponentManager.GetComponent(JalderiaComponentFlag.ComputerEnvironment);
			if (env == null)
			{
				throw new ApplicationException(string.Format("Failed to get the IComputerEnvironment on computer '{0}'", Address));
			}

			var items = new List<INetworkContainerInfo>();
			var browser = env.GetNetworkBrowser(default(JalderiaCredential));
			foreach (LocationItemInfo ni in browser.EnumItems(new string[0]))
			{
				items.Add(new FSNetworkContainerInfo(ni as NetworkItemInfo, browser, null));
			}

			return items;
		}
		
		#endregion

		/// <summary>
		/// Returns domain navigator instance for this computer
		/// </summary>
		/// <returns></returns>
		public IDomainNavigator GetDomainNavigator()
		{
			IComputerManager cm = (IComputerManager)ComponentManager.GetComponent(JalderiaComponentFlag.ComputerManager);
			if (cm == null)
			{
				throw new ApplicationException(string.Format("Failed to get the IComputerManager on computer '{0}'", Address));
			}
			return cm.GetDomainNavigator();
		}

		/// <summary>
		/// Returns domain navigator instance for the specified forest and local domain
		/// </summary>
		/// <param name="forestName"></param>
		/// <returns></returns>
		public IDomainNavigator GetDomainNavigator(string forestName)
		{
			IComputerManager cm = (IComputerManager)ComponentManager.GetComponent(JalderiaComponentFlag.ComputerManager);
			if (cm == null)
			{
				throw new ApplicationException(string.Format("Failed to get the IComputerManager on computer '{0}'", Address));
			}
			return cm.GetDomainNavigator(forestName);
		}

		/// <summary>
		/// Refreshes all data members with the data from the directory
		/// </summary>
		public override void Refresh()
		{
			lock (SyncRoot)
			{
				try
				{
					// A computer that was never registered has an empty Id and cannot be read back
					// from the directory.
					if (Id == Guid.Empty)
						throw new InvalidOperationException(
							string.Format("Cannot read computer data from the directory, object is disconnected, computer name:{0}", MachineName));
					JalderiaComputerInfo ci = new JalderiaComputerInfo { id = Id };
					if (!Infrastructure.ComputerManager.GetComputer(ref ci))
						throw new InvalidOperationException(
							string.Format("Cannot read computer data from the directory, object is not found, computer name:{0}, id:{1}",
							              MachineName, Id));
					// Assigning the info clears the dirty flag, so the IsDirty check below sees
					// only role state that was still dirty.
					ComputerInfo = ci;
					if (IsDirty)
					{
						Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
						                                 "computer data has been read from the directory, all changes are discarded, computer name:{0}, id:{1}",
						                                 MachineName, Id);
						IsDirty = false;
					}
				}
				catch (Exception ex)
				{
					Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
					                                   "cannot refresh computer data, computer name:{0}, id:{1}",
					                                   MachineName, Id);
					throw;
				}
			}
		}

		/// <summary>
		/// Updates the computer in the directory
		/// </summary>
		/// <returns>true if the object is actually updated, false if the object is not changed or there is update conflict</returns>
		public override bool Update()
		{
			bool res = false;
			lock (SyncRoot)
			{
				try
				{
					if (IsDirty)
					{
						// Marks the collection dirty when any single role is dirty, so that
						// ComputerInfo below runs UpdateRoles before the write.
						Roles.IsDirty |= Roles.Any(r => r.IsDirty);
						JalderiaComputerInfo ci = ComputerInfo;
						if (Id == Guid.Empty)
							throw new InvalidOperationException(
								string.Format("Cannot write computer data to the directory, object is disconnected, computer address:{0}", Address));
						Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
						                                 "try to update computer data to the directory, computer name:{0}, id:{1}",
						                                 MachineName, Id);
						// A false result means an update conflict on the server. Local changes are
						// kept and the object stays dirty.
						res = Infrastructure.ComputerManager.UpdateComputer(ref ci);
						if (res)
						{
							Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
							                                 "computer data has been written to the directory, all changes are saved, computer name:{0}, id:{1}",
							                                 MachineName, Id);
							ComputerInfo = ci;
							IsDirty = false;
						}
						else
						{
							Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning,
							                                 "computer data has not been written because of update conflict on the server side, computer name:{0}, id:{1}",
							                                 MachineName, Id);
						}
					}
					else
					{
						Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
						                                 "computer data has not been written because the object is not changed, computer name:{0}, id:{1}",
						                                 MachineName, Id);
					}
				}
				catch (Exception ex)
				{
					Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
					                                   "cannot write computer data to the directory, computer name:{0}, id:{1}", MachineName, Id);
					throw;
				}
			}
			return res;
		}

		/// <summary>
		/// Updates the computer in the directory with installation for new roles
		/// </summary>
		/// <param name="installationTask">If the computer is already present in the directory and new roles are initiated, 
		/// then installation is started immediately, installation task is returned in this case</param>
		/// <returns>true if the computer has been updated successfully</returns>
		public bool Update(out Task installationTask)
		{
			return UpdateRole(out installationTask);
		}

		/// <summary>
		/// Updates the computer in the directory with installation for new roles
		/// </summary>
		/// <param name="installationTime">If the computer is already present in the directory and new roles are initiated, 
		/// then installation if scheduled at the specified time</param>
		/// <returns>true if the computer has been updated successfully</returns>
		public bool Update(DateTime installationTime)
		{
			Task installationTask;
			return UpdateRole(out installationTask, installationTime);
		}

		/// <summary>
		/// Waits while the object will be replicated over the enterprise
		/// </summary>
		/// <param name="timeout">Timeout (in milliseconds), -1 for infinitive timeout</param>
		/// <param name="rejectReason">Indicates reject reason</param>
		/// <returns>True if replica is succeeded + all components are up and the specified timeout not elapsed</returns>
		public bool WaitReplica(int timeout, out ReplicaRejectReason rejectReason)
		{
			// Replication is queried through the admin server's directory service, not through
			// this computer's own components.
			IReplication rm = (IReplication)
							  Infrastructure.Computers.AdminServer.ComponentManager.GetComponent(JalderiaComponentFlag.DirectoryService);
			if (rm == null)
			{
				throw new ApplicationException(
								string.Format(
									"Failed to get the directory IReplication on computer '{0}'",
									Address));
			}
			return rm.WaitReplica(Id, timeout, out rejectReason);
		}

		/// <summary>
		/// Errors are traced and swallowed here, unlike in Refresh, which rethrows them.
		/// </summary>
		internal void RefreshInternal(JalderiaComputerInfo info)
		{
			try
			{
				lock (SyncRoot)
				{
					ComputerInfo = info;
				}
				Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
				                                 "computer has been refreshed at the local collection, computer name:{0}, id:{1}",
				                                 info.machineName, info.id);
			}
			catch (Exception ex)
			{
				Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
				                                   "cannot refresh computer data, computer name:{0}, id:{1}",
				                                   MachineName, Id);
			}
		}

		internal override void Add()
		{
			try
			{
				lock (SyncRoot)
				{
					JalderiaComputerInfo ci = ComputerInfo;
					// Preconditions for registering: an address is set, at least one role is set
					// and it includes Agent, and the object has no id yet.
					if (string.IsNullOrWhiteSpace(ci.address))
						throw new InvalidOperationException("computer address is not specified");
					if (ci.role == JalderiaComputerRole.None)
						throw new InvalidOperationException("computer role is not specified");
					if (!ci.role.HasFlag(JalderiaComputerRole.Agent))
						throw new InvalidOperationException("computer role 'PhysicalAgentRole' must be specified");
					if (ci.id != Guid.Empty)
						throw new InvalidOperationException(
							string.Format("computer object has been already registered in the directory, id:{0}",
							              ci.id));
					Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
					                                 "try to add computer data to the directory, computer address:{0}", Address);
					Infrastructure.ComputerManager.AddComputer(ref ci);
					ComputerInfo = ci;
					IsDirty = false;
					Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
					                                 "new computer data has been written to the directory, all changes are saved, computer address:{0}, id:{1}",
					                                 Address, Id);
				}
			}
			catch (Exception ex)
			{
				Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
				                                   "cannot add new computer to the directory, computer address:{0}", Address);
				throw;
			}
		}
		/// <summary>
		/// Saves pending changes first; a failed save throws and an update conflict returns false,
		/// before any policy is built. With the
		/// default time the task starts at once. With a given time a once-scheduled policy is
		/// registered instead, and no task is returned.
		/// </summary>
		private bool UpdateRole(out Task installationTask, DateTime installationTime = default(DateTime))
		{
			if (!Update() && IsDirty)
			{
				installationTask = null;
				return false;
			}
			
			InstallationPolicy policy = new InstallationPolicy(Infrastructure)
			                            	{
			                            		Name =
			                            			string.Format(
			                            				"Installation: AddInternal new roles for {0}",
			                            				MachineName),
			                            		Options = InstallationActions.InstallRoles,
			                            		Targets = new[] { this },
			                            		Schedule = installationTime == default(DateTime) ? null : new OnceSchedule{ StartTime = installationTime}
			                            	};
			policy.Computers.Add(Infrastructure.Computers.AdminServer);

			// Only scheduled installs are added as a policy. Immediate installs go straight to a
			// task.
			if (installationTime != default(DateTime)) Infrastructure.Policies.Add(policy);

			Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
			                         "installation policy for machine {0} was created", MachineName);

			installationTask = null;
			if (installationTime == default(DateTime))
			{
				try
				{
					installationTask = Task.Create(policy);
				}
				catch(Exception ex)
				{
					Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "error while create installation task for computer {0} : {1}", MachineName, ex.Message);
					installationTask = null;
					return false;
				}
			}
			return true;
		}

		private IDictionary<Guid, Version> GetPackageVersions(Hashtable packageVersions)
		{
			Dictionary<Guid, Version> versions = new Dictionary<Guid, Version>();
			foreach (DictionaryEntry item in packageVersions)
			{
				// Keys must be GUID strings; a malformed key throws. A missing table throws as
				// well, because the loop does not check for null.
				versions.Add(new Guid((string)item.Key), (Version)item.Value);
			}
			return versions;
		}

		private void UpdateRoles()
		{
			Hashtable roleProperties = new Hashtable();
			if (computerInfo.properties == null)
				computerInfo.properties = new Hashtable();
			// Replaces the role-properties table every time. Values from roles that are not dirty
			// are not carried over.
			computerInfo.properties[(JalderiaComputerProperty.RolesProperties).ToString()] = roleProperties;
			computerInfo.role = JalderiaComputerRole.None;
			foreach (ComputerRole role in Roles)
			{
				// The role mask is rebuilt from scratch as the union of each role id and its
				// dependant roles. Properties are copied only from dirty roles, and null values
				// are skipped.
				computerInfo.role |= (JalderiaComputerRole)(role.Id | role.DependantRoles);
				if (role.IsDirty)
				{
					foreach (DictionaryEntry item in role.Properties)
					{
						if (item.Value != null)
							roleProperties[item.Key] = item.Value;
					}
				}
			}
		}
		private IEnumerable<NetworkInfo> NetworkInfosToSdk(IEnumerable<Jalderia.ObjectModel.NetworkInfo> infos)
		{
			if (infos == null)
				return null;
			return infos.Select(networkInfo => new NetworkInfo {
        	    Ip = networkInfo.Ip, 
        	    MacAddress = networkInfo.MACAddress,
        	    Name = networkInfo.Name, 
        	    Speed = networkInfo.Speed
        	}).ToList();
		}

		private IEnumerable<Jalderia.Sdk.FileSystem.VolumeInfo> VolumeInfosToSdk(IEnumerable<Jalderia.ObjectModel.VolumeInfo> infos)
		{
			if (infos == null)
				return null;
			return infos.Select(volumeInfo => new Jalderia.Sdk.FileSystem.VolumeInfo
			                                    {
												  FileSystem = volumeInfo.FileSystem,
												  FreeSpace = volumeInfo.FreeSpace,
												  Label = volumeInfo.Label,
												  Name = volumeInfo.Name,
												  Size = volumeInfo.Size,
												}).ToList();
		}

		private IEnumerable<AgentApplication> ApplicationInfosToSdk(IEnumerable<Jalderia.ObjectModel.AgentApplication> infos)
		{
			if (infos == null) return null;
			return infos.Select(agentApplication => new AgentApplication{
				Name = agentApplication.Name, 
				ApplicationType = (AgentApplicationType)agentApplication.ApplicationType, 
				Version = agentApplication.Version}).ToList();
		}
		#endregion
	}
}
