/*
 * Serializable data types for tasks, task ids and progress, data-source upgrade reports, virtual
 * machine inventory, connection pool info, directory search filters, computer role and state
 * flags, and service interfaces. Task keeps its history, policy, parameters and results either as
 * live objects or as raw byte images. The first read of each property decodes its image with
 * BinaryFormatter and a binder that maps listed type names to replacement types, then drops the
 * image. TaskId picks one of three equality rules from which of its GUIDs are set, and ParentId
 * walks one step up that same hierarchy.
 */
namespace Jalderia.ObjectModel {
	/// <summary>
	/// Holds one task: public fields are filled directly by whoever loads it, while history,
	/// policy, parameters and results stay in their *Image fields until first read.
	/// </summary>
	[System.Serializable]
	public sealed class Task {
		private System.Collections.Generic.IEnumerable<TaskHistoryItem> history;
		private Policy policy;
		private System.Collections.Hashtable parameters;
		private System.Collections.Generic.IEnumerable<TaskResult> results;
		/// <summary>
		/// Kept as a non-generic Hashtable with CompositionTaskState keys and boxed long values;
		/// the SubtaskStates property converts to and from a Dictionary.
		/// </summary>
		private System.Collections.Hashtable subtaskStates;
		public TaskId Id;
		public TaskState State;
		public System.DateTime TaskTimingUtc;
		public System.DateTime CreationTime;
		public System.DateTime ModificationTime;
		public string Target;
		public string Stage;
		public int SubtaskCount;
		public bool IsAutonomous;
		public bool IsLoose;
		public System.Nullable<System.DateTime> StartTime;
		public System.Nullable<System.DateTime> FinishTime;
		public int RetryCount;
		public TaskRetryType RetryType;
		public int RetryDelay;
		public System.Guid RetryComputerId;
		public System.Collections.Generic.IEnumerable<TaskProgress> Progresses;
		public TaskResultStatus ResultStatus;
		/// <summary>
		/// Each image holds a byte[], DBNull.Value or null; DeserializeFromImage casts any other
		/// object to byte[] and fails with InvalidCastException.
		/// </summary>
		public object HistoryImage;
		public object ParametersImage;
		public object PolicyImage;
		public object ResultsImage;
		public bool IsProxy;
		/// <summary>
		/// The getter builds a new Dictionary on every read, so edits to the returned dictionary
		/// are not stored; assign the property to change the task.
		/// </summary>
		public System.Collections.Generic.Dictionary<CompositionTaskState, long> SubtaskStates {
			get {
				if (subtaskStates == null) {
					return null;
				}
				return System.Linq.Enumerable.ToDictionary(
					System.Linq.Enumerable.Cast<CompositionTaskState>(subtaskStates.Keys),
					key => key,
					key => (long)subtaskStates[key]);
			}
			set {
				if (value == null) {
					subtaskStates = null;
					return;
				}
				// Copies into a fresh Hashtable, so a later change to the caller's dictionary does
				// not reach the task; Dictionary keys are unique, so Add cannot hit a duplicate
				// here.
				subtaskStates = new System.Collections.Hashtable();
				foreach (System.Collections.Generic.KeyValuePair<CompositionTaskState, long> pair in value) {
					subtaskStates.Add(pair.Key, pair.Value);
				}
			}
		}
		public System.Collections.Generic.IEnumerable<ObjectModel.TaskHistoryItem> History {
			get {
				// Double-checked locking: the unlocked test skips the lock once decoded, and the
				// repeated test under the lock keeps two threads from both decoding. The lock is
				// on the Task itself, so outside code locking the same instance contends with it.
				if (history == null && HistoryImage != null) {
					lock (this) {
						if (history == null && HistoryImage != null) {
							// Unlike the other three properties, a decode failure here propagates
							// without the task-id wrapper.
							history = DeserializeFromImage<System.Collections.Generic.IEnumerable<TaskHistoryItem>>(HistoryImage);
							// Clearing the image makes the outer test fail from now on; a DBNull
							// image decodes to null, so History then stays null for good.
							HistoryImage = null;
						}
					}
				}
				return history;
			}
			set {
				// The setter also clears the image so a later read cannot replace the assigned
				// value with a decode of the old bytes; setting null therefore leaves History null
				// permanently.
				lock (this) {
					history = value;
					HistoryImage = null;
				}
			}
		}
		public Policy Policy {
			get {
				if (policy == null && PolicyImage != null) {
					lock (this) {
						if (policy == null && PolicyImage != null) {
							try {
								policy = DeserializeFromImage<Policy>(PolicyImage);
							} catch (System.Exception exception) {
								// The message carries the id formatted by TaskId.ToString.
								// PolicyImage is not cleared when decoding throws, so the next
								// read tries again.
								throw new System.Exception(string.Format("Error in deserialization task '{0}'", Id), exception);
							}
							PolicyImage = null;
						}
					}
				}
				return policy;
			}
			set {
				lock (this) {
					policy = value;
					PolicyImage = null;
				}
			}
		}
		/// <summary>
		/// Same lazy-decode contract as Policy: decoded once under the lock, wrapped on failure,
		/// image cleared only on success or on set.
		/// </summary>
		public System.Collections.Hashtable Parameters {
			get {
				if (parameters == null && ParametersImage != null) {
					lock (this) {
						if (parameters == null && ParametersImage != null) {
							try {
								parameters = DeserializeFromImage<System.Collections.Hashtable>(ParametersImage);
							} catch (System.Exception exception) {
								throw new System.Exception(string.Format("Error in deserialization task '{0}'", Id), exception);
							}
							ParametersImage = null;
						}
					}
				}
				return parameters;
			}
			set {
				lock (this) {
					parameters = value;
					ParametersImage = null;
				}
			}
		}
		/// <summary>
		/// Same lazy-decode contract as Policy, for the task's result list.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ObjectModel.TaskResult> Results {
			get {
				if (results == null && ResultsImage != null) {
					lock (this) {
						if (results == null && ResultsImage != null) {
							try {
								results = DeserializeFromImage<System.Collections.Generic.IEnumerable<TaskResult>>(ResultsImage);
							} catch (System.Exception exception) {
								throw new System.Exception(string.Format("Error in deserialization task '{0}'", Id), exception);
							}
							ResultsImage = null;
						}
					}
				}
				return results;
			}
			set {
				lock (this) {
					results = value;
					ResultsImage = null;
				}
			}
		}
		/// <summary>
		/// DBNull.Value yields default(T), null for every caller here. Otherwise the bytes are read
		/// with BinaryFormatter, and the binder resolves stored type names through its table first.
		/// The final cast throws InvalidCastException if the root object is not a T. Callers pass
		/// only non-null images; a null value would reach the MemoryStream constructor.
		/// </summary>
		private static T DeserializeFromImage<T>(object value) {
			T result = default(T);
			if (value != System.DBNull.Value) {
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream((byte[])value)) {
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					formatter.Binder = new TaskSerializationBinder();
					result = (T)formatter.Deserialize(stream);
				}
			}
			return result;
		}
		/// <summary>
		/// Combines state, result status, the id's HierarchyLevel and IsAutonomous into a
		/// CompositionTaskState, the key type used by SubtaskStates.
		/// </summary>
		public CompositionTaskState GetCompositTaskState() {
			return new CompositionTaskState(State, ResultStatus, Id.HierarchyLevel, IsAutonomous);
		}
		public Task() {
		}
		/// <summary>
		/// Redirects the listed type names to current types; any other name is resolved as an
		/// assembly-qualified "typeName, assemblyName" string.
		/// </summary>
		public class TaskSerializationBinder : System.Runtime.Serialization.SerializationBinder {
			/// <summary>
			/// Keys compare case-insensitively with the invariant culture. Several names share one
			/// target (two map to JalderiaException, two to BackupType), and the error-id name maps
			/// to int.
			/// </summary>
			private static readonly System.Collections.Generic.Dictionary<string, System.Type> legacyTypes =
				new System.Collections.Generic.Dictionary<string, System.Type>(System.StringComparer.InvariantCultureIgnoreCase) {
					{ "Jalderia.Common.JalderiaException", typeof(Jalderia.Base.Errors.JalderiaException) },
					{ "Jalderia.Common.JalderiaVimSdkException", typeof(Jalderia.Base.Errors.JalderiaException) },
					{ "Jalderia.Common.JalderiaVimSdkError", typeof(Jalderia.Base.Errors.VimErrorItem) },
					{ "Jalderia.Common.JalderiaErrorId", typeof(int) },
					{ "Jalderia.Common.JalderiaSearchFilter", typeof(Jalderia.Base.SearchFilter) },
					{ "Jalderia.Common.JalderiaMetaItemSelection", typeof(Jalderia.Base.MetaItemSelection) },
					{ "Jalderia.Common.JalderiaSearchFilterOperator", typeof(Jalderia.Base.SearchFilterOperator) },
					{ "Jalderia.Common.JalderiaJunctionOperator", typeof(Jalderia.Base.JunctionOperator) },
					{ "Jalderia.Common.JalderiaInstallationRule", typeof(Jalderia.Base.InstallationParameters) },
					{ "Jalderia.Common.JalderiaInstallationBehavior", typeof(Jalderia.Base.InstallationActions) },
					{ "Jalderia.Common.JalderiaReportParameters", typeof(Jalderia.Common.ReportParameters) },
					{ "Jalderia.Common.GuestOsScriptInfo", typeof(Jalderia.Base.GuestOsScriptInfo) },
					{ "Jalderia.Common.BackupType", typeof(Jalderia.Base.Storage.BackupType) },
					{ "Jalderia.Common.JalderiaBackupType", typeof(Jalderia.Base.Storage.BackupType) },
					{ "Jalderia.Common.JalderiaDataCatalogState", typeof(Jalderia.Base.Storage.DataCatalogState) },
					{ "Jalderia.Common.ArchiveCatalogState", typeof(Jalderia.Base.Storage.ArchiveCatalogState) },
					{ "Jalderia.Common.JalderiaDataCatalogProperties", typeof(Jalderia.Base.Storage.DataCatalogProperties) }
				};
			public TaskSerializationBinder() {
			}
			/// <summary>
			/// A table hit ignores assemblyName entirely. On a miss, Type.GetType(string) returns
			/// null rather than throwing when the type cannot be found.
			/// </summary>
			public override System.Type BindToType(string assemblyName, string typeName) {
				System.Type type;
				if (typeName != null && legacyTypes.TryGetValue(typeName, out type)) {
					return type;
				}
				return System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			}
		}
	}
	[System.Serializable]
	public class TaskHistoryItem {
		public TaskState State;
		public System.DateTime Time;
		public override string ToString() {
			// Renders "yyyy-MM-dd HH:mm:ss.fff: State" with the invariant culture, so the output
			// does not depend on the thread's culture.
			return string.Format("{0}: {1}", Time.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture), State);
		}
		public TaskHistoryItem() {
		}
		
	}
	/// <summary>
	/// Identifies three kinds of task by which GUIDs are set. An empty ComputerId means a composite
	/// task. A set ActivityId and ComputerId with an empty ParentActivityId means a root activity.
	/// Anything else is a child activity.
	/// </summary>
	[System.Serializable]
	public struct TaskId : System.IEquatable<ObjectModel.TaskId>, System.IFormattable {
		public System.Guid PolicyId;
		public System.DateTime TaskTiming;
		public System.Guid ComputerId;
		public Jalderia.Common.JalderiaComponentFlag Component;
		public System.Guid ActivityId;
		public System.Guid RootActivityId;
		public System.Guid RootActivityComputerId;
		public int HierarchyLevel;
		public System.Guid ParentActivityId { get; set; }
		public System.Guid ParentActivityComputerId { get; set; }
		public System.Guid CompositeActivityId { get; set; }
		/// <summary>
		/// A composite has no parent and gets Empty. A root activity's parent is the composite with
		/// the same policy and timing; its ComputerId is empty, so it classifies as composite. A
		/// child's parent is ParentActivityId on ParentActivityComputerId. That returned id has
		/// ParentActivityId unset, so it classifies as a root activity when both of those GUIDs are
		/// non-empty.
		/// </summary>
		public ObjectModel.TaskId ParentId {
			get {
				if (IsCompositeTask) {
					return Empty;
				}
				if (IsRootActivity) {
					return new TaskId { PolicyId = PolicyId, TaskTiming = TaskTiming };
				}
				return new TaskId {
					ActivityId = ParentActivityId,
					PolicyId = PolicyId,
					TaskTiming = TaskTiming,
					ComputerId = ParentActivityComputerId,
					Component = Component
				};
			}
		}
		public bool IsCompositeTask {
			get { return ComputerId == System.Guid.Empty; }
		}
		public bool IsRootActivity {
			// All three conditions must hold; an id with an empty ComputerId counts as composite
			// even when ActivityId is set.
			get { return ActivityId != System.Guid.Empty && ParentActivityId == System.Guid.Empty && ComputerId != System.Guid.Empty; }
		}
		/// <summary>
		/// Equals classifies by the left operand only, so a == b and b == a can apply different
		/// rules when a and b are of different kinds.
		/// </summary>
		public static bool operator ==(ObjectModel.TaskId taskIdLeft, ObjectModel.TaskId taskIdRight) {
			return taskIdLeft.Equals(taskIdRight);
		}
		public static bool operator !=(ObjectModel.TaskId taskIdLeft, ObjectModel.TaskId taskIdRight) {
			return !taskIdLeft.Equals(taskIdRight);
		}
		public override bool Equals(object obj) {
			if (!(obj is TaskId)) {
				return false;
			}
			return Equals((TaskId)obj);
		}
		/// <summary>
		/// Combines the fields by XOR. ActivityId is replaced by Guid.Empty for root activities
		/// because Equals ignores it for them. Component, HierarchyLevel and the root and composite
		/// GUIDs are left out.
		/// </summary>
		public override int GetHashCode() {
			return PolicyId.GetHashCode() ^ TaskTiming.GetHashCode() ^ ComputerId.GetHashCode() ^ (IsRootActivity ? System.Guid.Empty : ActivityId).GetHashCode() ^ ParentActivityId.GetHashCode();
		}
		/// <summary>
		/// Format and provider are ignored; every format string gives the same text as ToString().
		/// </summary>
		public string ToString(string format, System.IFormatProvider formatProvider) {
			return ToString();
		}
		/// <summary>
		/// Empty GUIDs print as empty text, and the timing uses the invariant culture.
		/// HierarchyLevel and the root and composite activity ids are not printed.
		/// </summary>
		public override string ToString() {
			return string.Format("policy:{0}; timing:{1}; computer:{2}; component:{3}; activity:{4}; parent:{5}",
				PolicyId,
				TaskTiming.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
				ComputerId != System.Guid.Empty ? ComputerId.ToString() : string.Empty,
				Component,
				ActivityId != System.Guid.Empty ? ActivityId.ToString() : string.Empty,
				ParentActivityId != System.Guid.Empty ? ParentActivityId.ToString() : string.Empty);
		}
		/// <summary>
		/// Composite ids compare policy and timing. Root activities also compare ComputerId. Child
		/// activities compare ActivityId alone, so two children with one ActivityId are equal
		/// whatever their other fields.
		/// </summary>
		public bool Equals(ObjectModel.TaskId other) {
			if (IsCompositeTask) {
				return other.PolicyId == PolicyId && other.TaskTiming == TaskTiming;
			}
			if (IsRootActivity) {
				return other.PolicyId == PolicyId && other.TaskTiming == TaskTiming && other.ComputerId == ComputerId;
			}
			return other.ActivityId == ActivityId;
		}
		/// <summary>
		/// All GUIDs are empty and TaskTiming is MinValue, the same as default(DateTime), so Empty
		/// is a composite id equal to default(TaskId).
		/// </summary>
		public static readonly ObjectModel.TaskId Empty = new TaskId { TaskTiming = System.DateTime.MinValue };

		
	}
	[System.Serializable]
	public sealed class TaskProgress : System.ICloneable {
		public System.Guid Id;
		public string Name;
		public TaskProgressType ProgressType;
		public long MaxValue;
		public long Value;
		public System.DateTime Time;
		public double Rate;
		public object Clone() {
			return new TaskProgress {
				Id = Id,
				Name = Name,
				ProgressType = ProgressType,
				MaxValue = MaxValue,
				Value = Value,
				Time = Time,
				Rate = Rate
			};
		}
		/// <summary>
		/// Name falls back to the enum name. The default type prints the name alone, and Overall
		/// treats Value as the percent itself. Other types compute Value*100/MaxValue by integer
		/// division, capped at 100, or 0 when MaxValue is 0. For example, Value 150 and MaxValue
		/// 400 give 15000/400 = 37%, while 500 and 400 give 125, capped to 100%.
		/// </summary>
		public override string ToString() {
			string name = Name ?? ProgressType.ToString();
			if (ProgressType == default(TaskProgressType)) {
				return name;
			}
			if (ProgressType == TaskProgressType.Overall) {
				return string.Format("{0} - {1}%", name, Value);
			}
			long percent = 0L;
			if (MaxValue != 0L) {
				percent = Value * 100L / MaxValue;
				if (percent > 100L) {
					percent = 100L;
				}
			}
			return string.Format("{0} - {1}%", name, percent);
		}
		public TaskProgress() {
		}
	}
}

namespace Jalderia.ObjectModel.Upgrade {
	public class DataSourceUpgradeReportHelper {
		/// <summary>
		/// Relies on the enum's numeric order: it starts at None and keeps any larger Error. An
		/// empty report returns None, and values below None are never returned.
		/// </summary>
		public static DatasourceUpgradeError GetHighestError(System.Collections.Generic.List<DataSourceUpgradeResult> report) {
			DatasourceUpgradeError highest = DatasourceUpgradeError.None;
			foreach (DataSourceUpgradeResult result in report) {
				if (highest < result.Error) {
					highest = result.Error;
				}
			}
			return highest;
		}
		/// <summary>
		/// Matches errorType exactly, not "at least", keeping report order; names are returned as
		/// stored, duplicates and nulls included.
		/// </summary>
		public static System.Collections.Generic.List<string> GetCorruptedDatabases(System.Collections.Generic.List<DataSourceUpgradeResult> report, DatasourceUpgradeError errorType) {
			return System.Linq.Enumerable.ToList(
				System.Linq.Enumerable.Select(
					System.Linq.Enumerable.Where(report, upgradeResult => upgradeResult.Error == errorType),
					upgradeResult => upgradeResult.Name));
		}
		/// <summary>
		/// Aggregate joins with NewLine starting from an empty seed, so a non-empty result begins
		/// with a line break: ["a","b"] gives NewLine+"a"+NewLine+"b". An empty list gives "".
		/// </summary>
		public static string FormatDatabases(System.Collections.Generic.List<string> databases) {
			return System.Linq.Enumerable.Aggregate(databases, string.Empty,
				(current, databaseName) => string.Join(System.Environment.NewLine, new string[] { current, databaseName }));
		}
		public DataSourceUpgradeReportHelper() {
		}
	}
	
	/// <summary>
	/// Outcome of upgrading one data source; Error is compared numerically by GetHighestError.
	/// </summary>
	public class DataSourceUpgradeResult {
		public Jalderia.Common.JalderiaComponentFlag Component;
		public DataSourceType Type;
		public string Name;
		public DatasourceUpgradeError Error;
		

	}
}

namespace Jalderia.ObjectModel.VirtualFramework.Esx {
	[System.Serializable]
	public class VsphereEntity {
		public string Name { get; set; }
		public string Id { get; set; }
		public System.Collections.Generic.IEnumerable<string> Path { get; set; }
	}
	[System.Serializable]
	public class Datacenter : ObjectModel.VirtualFramework.Esx.VsphereEntity {
		
	}
	[System.Serializable]
	public class Datastore : ObjectModel.VirtualFramework.Esx.VsphereEntity {
		public long Capacity { get; set; }
		public long FreeSpace { get; set; }
		public System.Collections.Generic.IEnumerable<string> Hosts { get; set; }
		public System.Collections.Generic.IEnumerable<string> VirtualMachines { get; set; }

	}
	[System.Serializable]
	public class Host : ObjectModel.VirtualFramework.Esx.VsphereEntity {
	}
}

namespace Jalderia.ObjectModel.VirtualFramework {
	[System.Serializable]
	public class Machine {
		public string Host { get; set; }
		public string MachineId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int CpuCores { get; set; }
		public int MemoryMb { get; set; }
		public ObjectModel.VirtualFramework.MachineState State { get; set; }
		public System.Collections.Generic.IEnumerable<string> Path { get; set; }
		public ObjectModel.VirtualFramework.MachineGuestOs GuestOs { get; set; }
	}
}

namespace Jalderia.ObjectModel.VirtualFramework.Esx {
	[System.Serializable]
	public class EsxMachine : ObjectModel.VirtualFramework.Machine {
		public EsxMachine() {
		}
		/// <summary>
		/// Copies every base property of vm. Path and GuestOs are assigned, not deep-copied, so a
		/// reference-type value is shared with vm. Datastore, Vmfolder and ResourcePool stay null,
		/// and a null vm throws NullReferenceException.
		/// </summary>
		public EsxMachine(ObjectModel.VirtualFramework.Machine vm) {
			GuestOs = vm.GuestOs;
			Description = vm.Description;
			this.Host = vm.Host;
			MachineId = vm.MachineId;
			Name = vm.Name;
			Path = vm.Path;
			State = vm.State;
			CpuCores = vm.CpuCores;
			MemoryMb = vm.MemoryMb;
		}
		public string Datastore { get; set; }
		public string Vmfolder { get; set; }
		public string ResourcePool { get; set; }
	}
}

namespace Jalderia.ObjectModel.VirtualFramework {
	[System.Serializable]
	public class DiskVolume {
		public string MachineId { get; set; }
		public string DiskId { get; set; }
		public string VolumeId { get; set; }
		public long Size { get; set; }
	}
	[System.Serializable]
	public class Disk {
		public string MachineId { get; set; }
		public string DiskId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public long Size { get; set; }
	}
	[System.Serializable]
	public class NetworkAdapter {
		public string MachineId { get; set; }
		public string AdapterId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string MacAddress { get; set; }
		public bool Disabled { get; set; }
	}
	[System.Serializable]
	public class Network {
		public string NetworkId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool Internal { get; set; }
	}
	[System.Serializable]
	public class MachineSnapshot {
		public string MachineId { get; set; }
		public string SnapshotId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
}
namespace Jalderia.ObjectModel.VirtualFramework.Esx {
	[System.Serializable]
	public class ResourcePool : ObjectModel.VirtualFramework.Esx.VsphereEntity {
		
	}
	[System.Serializable]
	public class SearchFilter {
		public string EntityId { get; set; }
		public string EntityName { get; set; }
		public VsphereEntityType EntityType { get; set; }
		public System.Collections.Generic.IEnumerable<string> Path { get; set; }
		public string SearchPattern { get; set; }
		public bool RegExp { get; set; }
	}
	[System.Serializable]
	public class VmFolder : ObjectModel.VirtualFramework.Esx.VsphereEntity {
	}
	[System.Serializable]
	public class VsphereEvent {
		public System.DateTime Time { get; set; }
		public string UserName { get; set; }
		public string Message { get; set; }
		public string EventId { get; set; }
		public string Datacenter { get; set; }
		public string Datastore { get; set; }
		public string VirtualMachine { get; set; }
		public string Host { get; set; }
		public string Network { get; set; }
	}
	[System.Serializable]
	public class VsphereTask {
		public System.DateTime CreateTime { get; set; }
		public System.Nullable<System.DateTime> StartTime { get; set; }
		public System.Nullable<System.DateTime> FinishTime { get; set; }
		public string TaskId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Error { get; set; }
		public string UserName { get; set; }
		public VsphereTaskState State { get; set; }
	}
}

namespace Jalderia.ObjectModel.VMware.ConnectionManagement {
	[System.Serializable]
	public class ConnectionPoolEntryInfo {
		public System.Guid endpointId;
		public string server;
		public int port;
		public int id;
		public string sslThumbprint;
		public string traceSourceName;
		public string username;
		public System.Nullable<bool> isActive;
		public System.Collections.Generic.IDictionary<string, string> aboutInfo;
	}
	[System.Serializable]
	public class ConnectionPoolInfo {
		public string name;
		public string context;
		public string owner;
		public System.DateTime creationTime;
		public System.Collections.Generic.IEnumerable<ObjectModel.VMware.ConnectionManagement.ConnectionPoolEntryInfo> connections;
	}
}
namespace Jalderia.ObjectModel {
	[System.Serializable]
	public class VolumeBackupTaskResult : ObjectModel.AgentTaskResult {
		public ulong FreeSize { get; set; }
		public Jalderia.Common.JalderiaVolumesAppVolumeItemFlags VolumeType { get; set; }
		public Jalderia.Base.Storage.FileSystemType FileSystem { get; set; }
		public char Letter { get; set; }
		public string Label { get; set; }
	}
	/// <summary>
	/// Setters are internal, so only code in this assembly can fill a VolumeInfo; other callers can
	/// only read it.
	/// </summary>
	public sealed class VolumeInfo {
		public string FileSystem { get; internal set; }
		public ulong FreeSpace { get; internal set; }
		public string Label { get; internal set; }
		public string Name { get; internal set; }
		public ulong Size { get; internal set; }
	}
}

namespace Jalderia.Core.TaskManager {
	/// <summary>
	/// Handle a running task activity exposes: stop and cancel events, its TaskId, a cancellation
	/// token and tracing. The events and the id getter carry a Read permission attribute.
	/// </summary>
	public interface ITaskActivity {
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		event System.EventHandler Stopped;
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		event System.EventHandler Canceled;
		ObjectModel.TaskId TaskId { [Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)] get; }
		System.Threading.CancellationToken CancellationToken { get; }
		void TraceMessage(System.Diagnostics.TraceEventType type, string message, params object[] parameters);
		void TraceException(System.Diagnostics.TraceEventType type, System.Exception exception);
	}
}

namespace Jalderia.ObjectModel {
	[System.Serializable]
	public struct AdFilter {
		public string Mask;
		public ObjectModel.AdSearchLevel Level;
		public System.Guid ContainerId;
		public int MaxCount;
		public int ChunkSize;
		public ObjectModel.AdObjectCategory ObjectsToLoad;
		public string DomainName;
	}
	[System.Flags]
	public enum AdObjectCategory : int {
		Undefined = 0,
		Computer = 1,
		User = 2,
		Domain = 4,
		OrganizationalUnit = 8,
		Container = 16
	}
	public enum AdSearchLevel : int {
		OneLevel = 0,
		SubTree = 1
	}
	[System.Serializable]
	[System.Flags]
	public enum ComputerRole : long {
		Nothing = 0,
		AdminServer = 1,
		Agent = 2,
		BackupServer = 4,
		InstallationServer = 8,
		EsxAgent = 16,
		PatApp = 32,
		HdmVolumeApp = 64,
		EsxStorageMedium = 128,
		VimVolumeApp = 256,
		EsxBridge = 512,
		RemoteStorageMedium = 1024,
		Exchange2K10App = 2048,
		Exchange2K7App = 4096,
		RecoveryEnvironment = 8192,
		GdiStorageMedium = 16777216,
		AuthorityServer = 33554432
	}
	[System.Serializable]
	[System.Flags]
	public enum ComputerState : long {
		None = 0,
		RolePending = 1,
		PartitionAlignmentPending = 2,
		Online = 4,
		Removed = 8,
		Enrolled = 16
	}
	[System.Flags]
	public enum CrawlingAction : long {
		None = 0,
		Install = 1,
		Uninstall = 2,
		All = 3
	}
	/// <summary>
	/// Signs a computer's certificate request, given as raw bytes, into an X509Certificate2, and
	/// exposes the certificate storage it works with.
	/// </summary>
	public interface ICertificationAuthority {
		System.Security.Cryptography.X509Certificates.X509Certificate2 SignComputerCertificate(Jalderia.Common.JalderiaComputerInfo info, byte[] csr);
		ObjectModel.IX509CertificateStorage CertificateStorage { get; }
	}
	public interface IClosable {
		void Close();
	}
	[Jalderia.Common.RemotingShareInterfaceAttribute]
	public interface IComputerManager {
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.IDomainNavigator GetDomainNavigator();
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.IDomainNavigator GetDomainNavigator(string forestName);
	}
	/// <summary>
	/// Browses and searches the directory. The Enum* methods list the children of one id, the
	/// Search* overloads take an optional search level and start container, and GetContainerInfo
	/// reports through its bool whether containerInfo was filled.
	/// </summary>
	public interface IDomainNavigator : System.IDisposable {
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Domain> EnumDomains(System.Guid domainId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Container> EnumContainers(System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Computer> EnumComputers(System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.User> EnumUsers(System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		bool GetContainerInfo(System.Guid containerId, out ObjectModel.Ad.Container containerInfo);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Container> SearchContainers(string containerName, ObjectModel.AdSearchLevel searchLevel, System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Computer> SearchComputers(string computerName, ObjectModel.AdSearchLevel searchLevel, System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.User> SearchUsers(string userName, ObjectModel.AdSearchLevel searchLevel, System.Guid containerId);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Container> SearchContainers(string containerName);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Computer> SearchComputers(string computerName);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.User> SearchUsers(string userName);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.Domain> SearchsDomains(string domainName);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.IAdEnumerable<ObjectModel.Ad.AdItemBase[]> SearchAdItems(ObjectModel.AdFilter filter);
		[Jalderia.Common.Security.AllowedRoleAttribute(Jalderia.Common.Security.Permission.Read)]
		ObjectModel.Ad.Domain GetRootDomain();
	}
	[Jalderia.Common.RemotingShareInterfaceAttribute]
	public interface IEventLogger {
		long LogEvent(EventRecord eventRecord);
	}
}
