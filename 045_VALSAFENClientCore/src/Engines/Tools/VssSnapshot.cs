/*
 * Takes a Volume Shadow Copy snapshot of the volumes that hold a backup set, then maps data units
 * and their paths onto the snapshot devices. Create finds each unit's volume root, gets writer IDs
 * (shared across the process for a day, or read from a cache file), picks which writers to
 * disable, runs the VSS backup sequence, and records each volume's snapshot ID and properties.
 * ConvertUnit(s) and GetSnapshotPath read those two dictionaries, so they belong between a
 * successful Create and Dispose, which clears them and deletes the snapshot set. Once _noVss is
 * set, the conversion and path methods pass units and paths through unchanged. CleanupOldVssCopies
 * is a separate static helper.
 */
namespace VALSAFEN.Client.Core.Engines.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;

	using Alphaleonis.Win32.Filesystem;
	using Alphaleonis.Win32.Vss;

	using Operations;
	using Operations.Logger;

	using VALSAFEN.Client.Core.Engines.Backup;
	using ReparsePoints = VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
	using VALSAFEN.Client.Core.Engines.Domain;
	using VALSAFEN.Client.Core.Events.Notifications;
	using VALSAFEN.Client.Core.Exceptions;
	using VALSAFEN.Client.Core.Properties;
	using VALSAFEN.Client.Core.Settings;
	using VALSAFEN.Client.Core.Tools;
	using VALSAFEN.SharedContext.Logging;
	using VALSAFEN.SharedEverywhere;

	using DorbeVex.Client.Library.Core.Impersonation;
	using DorbeVex.Client.Library.Pinvoke;
	using DorbeVex.ObraLio.Contracts;

	public class VssSnapshot : Logged<VssSnapshot>, IVssSnapshot, IDisposable
	{
		/// <summary>
		/// Microsoft Software Shadow Copy provider 1.0
		/// </summary>
		private static readonly Guid MicrosoftVssProviderId = new Guid("b5946137-7b9f-4925-af80-51abd60b20d5");

		/// <summary>
		/// Writer IDs shared by every instance in the process. Initialize refills the list when it
		/// is empty or older than WritersTimeoutMs.
		/// </summary>
		private static readonly List<Guid> WritersIds = new List<Guid>();
		/// <summary>
		/// Measures the time since WritersIds was last filled. It is restarted under the lock after
		/// each refill.
		/// </summary>
		private static readonly Stopwatch InitializedSw = new Stopwatch();

		/// <summary>
		/// Snapshot properties keyed by volume snapshot ID. DumpSnapshotProperties fills it, and
		/// GetSnapshotPath reads the snapshot device object from it.
		/// </summary>
		private readonly Dictionary<Guid, VssSnapshotProperties> _snapshotProperties = new Dictionary<Guid, VssSnapshotProperties>();
		/// <summary>
		/// Maps each volume root added to the snapshot set to its snapshot ID. The comparison is
		/// case-insensitive, so "c:\" and "C:\" find the same entry.
		/// </summary>
		private readonly Dictionary<string, Guid> _volumeIds = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

		private const string VssServiceName = "VSS";

		/// <summary>
		/// Non-null once Create has started a snapshot. A second Create on the same instance then
		/// throws.
		/// </summary>
		private IVssBackupComponents _components;

		private Guid _snapshotSetId;

		/// <summary>
		/// 24 × 60 × 60 × 1000 = 86,400,000 ms, the time a gathered writer list is reused.
		/// </summary>
		private const int WritersTimeoutMs = 24 * 60 * 60 * 1000;
		private readonly bool _isVssEnabled;
		/// <summary>
		/// Set when Create finds no volumes, lacks administrator rights or fails. It is never
		/// cleared, so VSS stays off for the rest of this instance's life.
		/// </summary>
		private bool _noVss;
		public IBackupSession BackupSession { get; }

		/// <summary>
		/// VSS is used only when both the construction-time decision allows it and no runtime
		/// fallback has occurred.
		/// </summary>
		public bool IsVssEnabled => !_noVss && _isVssEnabled;

		/// <summary>
		/// The public constructor always forces VSS, so the service and configuration checks never
		/// run.
		/// </summary>
		public VssSnapshot(IBackupSession backupSession) : this(backupSession, true)
		{
		}

		protected VssSnapshot(IBackupSession backupSession, bool forceVss)
		{
			BackupSession = Guard.AgainstNull(backupSession, nameof(backupSession));

			// Because || short-circuits, the service and configuration checks run only when VSS is
			// not forced.
			_isVssEnabled = forceVss || GetIsVssEverywhereEnabled(backupSession);
		}

		/// <summary>
		/// VSS is used only when the VSS service is not disabled, VssEverywhereEnabled is on, and
		/// the backup is either not block-based or EnableVssForImageStream is set. For example, a
		/// block-based backup with EnableVssForImageStream false gets no VSS even when the service
		/// is running.
		/// </summary>
		private bool GetIsVssEverywhereEnabled(IBackupSession backupSession)
		{
			var serviceEnabled = IsServiceEnabled(VssServiceName);
			var vssEverywhereEnabled = Config.Instance.VssEverywhereEnabled;
			var isImageStreamBackup = backupSession.BackupType.HasFlag(BackupType.BlockBased);
			var enableVssForImageStream = ApplicationSettings.EnableVssForImageStream;
			var isEverywhereEnabled = serviceEnabled && vssEverywhereEnabled &&
			                          (!isImageStreamBackup || enableVssForImageStream);

			Log.Info($@"
VssServiceEnabled: {serviceEnabled}
VssEverywhereEnabled: {vssEverywhereEnabled}
BackupType: {backupSession.BackupType}
EnableVssForImageStream: {enableVssForImageStream}
Decision: {isEverywhereEnabled}");

			return isEverywhereEnabled;
		}

		/// <summary>
		/// Returns the cached list while it is non-empty and younger than a day; otherwise it
		/// clears and refills the list under the lock. An empty gathering result never counts as
		/// cached, so the next call gathers again.
		/// </summary>
		private static List<Guid> Initialize(ICancellation cancellation)
		{
			if (WritersIds.Any() && InitializedSw.ElapsedMilliseconds < WritersTimeoutMs)
			{
				return WritersIds;
			}
			lock (WritersIds)
			{
				WritersIds.Clear();
				WritersIds.AddRange(GatherWriterIds(cancellation));
				InitializedSw.Restart();
			}

			return WritersIds;
		}

		/// <summary>
		/// Snapshots the volumes under backupset. Once the roots are known, any error inside the
		/// try raises a failure event and sets _noVss instead of propagating, so the backup goes on
		/// against the live files.
		/// </summary>
		public virtual void Create(IReadOnlyCollection<DataUnit> backupset, IWindowsUserContext impersonation, ICancellation cancellation)
		{
			if (!IsVssEnabled) return;

			using (var op = this.Operation())
			{
				Guard.AgainstNull(backupset, nameof(backupset));
				var roots = GetRoots(backupset);

				if (!roots.Any())
				{
					op.Info("No volumes to snapshot");
					// This check only adds a log line. With no roots, VSS is turned off in either
					// case.
					if (backupset.All(unit => Path.IsUncPath(unit.Path())))
					{
						op.Info("All paths are UNC. VSS snapshot is not needed.");
					}

					_noVss = true;

					return;
				}

				bool contextChanged = false;
				try
				{
					// Creating a snapshot needs administrator rights. If the impersonated user
					// lacks them, the impersonation is logged out and the process identity is
					// tried; the finally block logs back on.
					if (!WindowsUserContext.AmIAdministrator())
					{
						op.Info("I'm not an administrator. Trying to logout from current impersonation context...");
						impersonation?.Logout();
						contextChanged = true;

						if (!WindowsUserContext.AmIAdministrator())
						{
							op.Warn("I'm still not an administrator. Will try to continue without elevation.");
							_noVss = true;
							return;
						}
					}

					var creatingInfo = Resources.CreatingVssSnapshot + " " + string.Join(", ", roots);
					// The message is capped at 500 characters plus "...", so a long volume list
					// does not flood the event.
					if (creatingInfo.Length > 500)
					{
						creatingInfo = creatingInfo.Substring(0, 500) + "...";
					}
					BackupSession.Bus.Event<Info>().Raise(creatingInfo);
					var writersIds = Initialize(cancellation);
					var disabledVssWriters = GetDisabledVssWriters(writersIds);

					Create(roots, VssUtils.LoadImplementation(), disabledVssWriters);
					BackupSession.Bus.Event<Info>().Raise(Resources.VssSnapshotCreated);
				}
				catch
				{
					// The exception is not rethrown. The error event and _noVss let the backup
					// continue without a snapshot.
					BackupSession.Bus.Event<Error>().Raise(Resources.VssSnapshotFailed);

					_noVss = true;
				}
				finally
				{
					// Logs back on only if this call logged out. This restores the caller's
					// impersonation even after the early return or a failure.
					if (contextChanged && impersonation != null)
					{
						impersonation.Logon();
					}
				}
			}
		}

		/// <summary>
		/// If the configured system writer GUID parses and is among the gathered writers, every
		/// other gathered writer is returned for disabling, leaving only the system writer.
		/// Otherwise only the configured excluded writers are disabled, and entries that do not
		/// parse are logged and skipped.
		/// </summary>
		private List<Guid> GetDisabledVssWriters(List<Guid> writersIds)
		{
			if (Guid.TryParse(Config.Instance.SystemWriterGuid, out var systemWriterGuid))
			{
				List<Guid> otherWriters;
				lock (WritersIds)
				{
					// The shared list is copied under its lock, so the Remove below leaves the
					// cache used by other instances untouched.
					otherWriters = new List<Guid>(writersIds);
				}
				if (otherWriters.Remove(systemWriterGuid))
				{
					Log.Info($"Found System VSS Writer {systemWriterGuid}. Will disable all other writers.");
					return otherWriters;
				}
			}

			Log.Info("System VSS Writer " + Config.Instance.SystemWriterGuid + " was not found. Will use all writers "
			                                                                  + "(Except excluded " + string.Join(",", Config.Instance.ExcludedWritersGuids) +
			                                                                  ".");
			var disabledVssWriters = new List<Guid>();
			foreach (var guidString in Config.Instance.ExcludedWritersGuids)
			{
				if (Guid.TryParse(guidString, out var guid))
				{
					disabledVssWriters.Add(guid);
				}
				else
				{
					Log.Error("Invalid GUID " + guidString + " in ExcludedWritersGuids");
				}
			}
			return disabledVssWriters;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Deletes only top-level *.tmp files whose name without extension parses as a GUID; other
		/// files stay. A failed delete is logged and the loop moves on to the next file.
		/// </summary>
		public static void CleanupOldVssCopies(string tempFolder)
		{
			var op = StaticLog.Operation();

			if (!Directory.Exists(tempFolder))
			{
				op.Info($"No old VSS copies found. Temp folder [{tempFolder}] does not exist.");
				return;
			}

			var filesToDelete = Directory.GetFiles(tempFolder, "*.tmp", System.IO.SearchOption.TopDirectoryOnly)
										  .Select(oldVssCopy => new {filePath = oldVssCopy, fileName = Path.GetFileNameWithoutExtension(oldVssCopy)})
										  .Where(t => Guid.TryParse(t.fileName, out var _))
										  .Select(t => new FileInfo(t.filePath))
										  .ToList();

			var totalFileSize = op.Operation("Calculating total size...", () => filesToDelete.Sum(item => item.Length));

			op.Operation("Deleting old VSS copies: " + totalFileSize.ToSizeString(),
				() =>
				{
					foreach (var fileInfo in filesToDelete)
					{
						var size = fileInfo.Length.ToSizeString();
						var fullName = fileInfo.FullName;
						try
						{
							fileInfo.Delete();
							op.Debug($"Deleting (OK) {size}: {fullName}");
						}
						catch (Exception ex)
						{
							op.Error(ex, $"Deleting (FAILED) {size}: {fullName}");
						}
					}
				}, filesToDelete.Count);
		}

		/// <summary>
		/// If VssWritersCache.txt exists in the common application data folder, it replaces the
		/// live query. Every line must be a GUID, because Guid.Parse throws on anything else.
		/// </summary>
		private static List<Guid> GatherWriterIds(ICancellation cancellation)
		{
			var filename = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "VssWritersCache.txt");

			if (System.IO.File.Exists(filename))
			{
				return System.IO.File.ReadAllLines(filename).Select(Guid.Parse).ToList();
			}

			var impl = VssUtils.LoadImplementation();

			// Gathering gets at most one minute. The token is checked only by StartNew before the
			// task starts and by the wait loop below; it does not interrupt a running VSS call.
			var cts = new CancellationTokenSource(TimeSpan.FromMinutes(1));
			List<Guid> result = null;
			var task = Task.Factory.StartNew(() => result = GatherWritersIds(impl, StaticLog), cts.Token);

			// Polls once a second, so a backup cancellation is noticed while writers are being
			// gathered.
			while (!cancellation.IsCanceled() && !cts.IsCancellationRequested && !task.IsCompleted)
			{
				Task.WaitAll(new[] { task }, TimeSpan.FromSeconds(1));
			}

			cancellation.ThrowIfCancellationRequested();

			// result stays null when the minute ran out or the task failed before assigning it.
			// Both cases are reported as a writer timeout.
			if (result == null)
			{
				throw new WaitForVssWritersTimeoutException();
			}

			return result;
		}

		/// <summary>
		/// Uses a separate backup components instance just to list writer IDs. Metadata is freed
		/// even if reading the IDs throws.
		/// </summary>
		private static List<Guid> GatherWritersIds(IVssImplementation impl, ILog log)
		{
			var writersIds = new List<Guid>();

			using (var writerMetadata = impl.CreateVssBackupComponents())
			{
				// Passing null starts a new backup session rather than one loaded from a saved XML
				// document.
				writerMetadata.InitializeForBackup(null);

				log.Debug("Gathering writer metadata...");
				writerMetadata.GatherWriterMetadata();
				try
				{
					writersIds.AddRange(writerMetadata.WriterMetadata.Select(t => t.WriterId));
				}
				finally
				{
					writerMetadata.FreeWriterMetadata();
				}

				return writersIds;
			}
		}

		/// <summary>
		/// Collects the distinct volume roots of the backup set, compared case-insensitively, and
		/// skips units with no detectable root. If any unit's lookup throws, every drive is
		/// snapshotted instead, and the logged path is the one that failed.
		/// </summary>
		private HashSet<string> GetRoots(IReadOnlyCollection<DataUnit> backupset)
		{
			using (var op = this.Operation())
			{
				Guard.AgainstNull(backupset, nameof(backupset));
				var roots = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				var currentPath = "Unknown";

				try
				{
					foreach (var unit in backupset)
					{
						currentPath = unit.Path();
						var root = unit.IsContainer ? GetFolderRootPath(currentPath) : GetFileRootPath(currentPath);
						op.Debug("Detected volume for path '" + currentPath + "': '" + root + "'");

						if (!string.IsNullOrEmpty(root))
						{
							roots.Add(root);
						}
					}
				}
				catch (Exception exc)
				{
					Log.Error(exc, "Can't detect volumes by backupset. Error while getting root for the '" + 
					               currentPath + "'. Will add all volumes to snapshot.");
					roots = GetAllVolumes();
				}

				return roots;
			}
		}

		private static HashSet<string> GetAllVolumes()
		{
			return new HashSet<string>(DriveInfo.GetDrives().Select(d => d.Name));
		}

		/// <summary>
		/// Empty root info yields null. GetRoots skips such units, and GetSnapshotPath falls back
		/// to Path.GetPathRoot for them.
		/// </summary>
		private static string GetFolderRootPath(string path)
		{
			var root = ReparsePoints.ReparsePointsUtils.GetFolderPathRoot(path);
			return root.IsEmpty ? null : root.NtfsRootOrRootPath;
		}

		private static string GetFileRootPath(string path)
		{
			var root = ReparsePoints.ReparsePointsUtils.GetFilePathRoot(path);
			return root.IsEmpty ? null : root.NtfsRootOrRootPath;
		}

		/// <summary>
		/// Runs the VSS sequence: initialize, disable writers, gather metadata, start the set, add
		/// each volume, set the backup state, prepare, take the snapshot, then read properties. A
		/// failure while adding volumes or later aborts and deletes the set before rethrowing.
		/// </summary>
		private void Create(HashSet<string> volumes, IVssImplementation impl, List<Guid> disabledVssWriters)
		{
			Guard.AgainstNull(volumes, nameof(volumes));
			Guard.AgainstNull(impl, nameof(impl));

			using (var op = this.Operation())
			{
				if (!volumes.Any())
				{
					op.Info("No volumes to snapshot");
					return;
				}
				if (_components != null)
				{
					throw op.ErrorEx(new InvalidOperationException("Snapshot already created"));
				}

				var components = impl.CreateVssBackupComponents();
				// Stored before initialization, so AbortSnapshot and Dispose can still release the
				// components if a later step throws.
				_components = components;

				op.Operation("Initialize for backup...", () => components.InitializeForBackup(null));

				DisableVssWriters(disabledVssWriters, components);
				op.Operation("Gather writers metadata...", () => components.GatherWriterMetadata());

				op.Debug("Start snapshot...");
				op.Operation("Start snapshot set...", () => _snapshotSetId = components.StartSnapshotSet());

				op.Info($"Force Microsoft VSS Provider: {Config.Instance.ForceMicrosoftVssProvider}");

				try
				{
					_volumeIds.Clear();
					foreach (var volume in volumes)
					{
						// With ForceMicrosoftVssProvider set, the volume is tied to the Microsoft
						// provider; otherwise VSS chooses the provider.
						var volumeId = op.Operation("Add to snapshot [" + volume + "]",
							() => Config.Instance.ForceMicrosoftVssProvider
										  ? components.AddToSnapshotSet(volume, MicrosoftVssProviderId)
										  : components.AddToSnapshotSet(volume));

						op.Debug("Ok. VolumeId=[{0}]", volumeId);
						_volumeIds[volume] = volumeId;
					}

					// Copy-type backup, with component selection, bootable system state and
					// partial-file support all turned off.
					op.Operation("Set backup state...",
								  () => components.SetBackupState(false, false, VssBackupType.Copy, false));

					op.Operation("Prepare for backup...", () => components.PrepareForBackup());

					op.Operation("Do snapshot set...", () => components.DoSnapshotSet());

					DumpSnapshotProperties(volumes);
				}
				catch (Exception ex)
				{
					op.Error(ex, ex.Message);
					AbortSnapshot();
					throw;
				}
			}
		}

		/// <summary>
		/// A failure in DisableWriterClasses is only logged, so snapshot creation continues.
		/// </summary>
		private void DisableVssWriters(List<Guid> disabledVssWriters, IVssBackupComponents components)
		{
			using (var op = this.Operation())
			{
				if (!disabledVssWriters.AnySafe()) return;

				try
				{
					components.DisableWriterClasses(disabledVssWriters.ToArray());
				}
				catch (Exception e)
				{
					op.Error(e, e.Message);
				}
			}
		}

		/// <summary>
		/// Every root must already be in _volumeIds, or the indexer throws KeyNotFoundException.
		/// Each volume's properties are stored for GetSnapshotPath and written to the log.
		/// </summary>
		private void DumpSnapshotProperties(IEnumerable<string> roots)
		{
			using (var op = this.Operation())
			{
				if (_components == null)
				{
					throw op.ErrorEx(new InvalidOperationException("Snapshot not created"));
				}

				foreach (var volumeId in roots.Select(root => _volumeIds[root]))
				{
					op.Debug("Get properties for volume[{0}]...", volumeId);
					var properties = _snapshotProperties[volumeId] =
						_components.GetSnapshotProperties(volumeId);
					op.Debug("Ok");

					op.Info("VssSnapshotProperties:{0}{1}", Environment.NewLine, properties.DumpProperties());
				}
			}
		}

		/// <summary>
		/// Converts each unit with ConvertUnit into a new array. With VSS off, the same collection
		/// instance is returned.
		/// </summary>
		public virtual IReadOnlyCollection<DataUnit> ConvertUnits(IReadOnlyCollection<DataUnit> sourceUnits)
		{
			if (!IsVssEnabled) return sourceUnits;

			var converted = sourceUnits
									.Select(ConvertUnit)
									.ToArray();

			return converted;
		}

		/// <summary>
		/// Units that are already converted are returned as they are, so nothing is wrapped twice.
		/// Containers become snapshot folders and everything else becomes a snapshot file, both
		/// bound to this snapshot.
		/// </summary>
		public virtual DataUnit ConvertUnit(DataUnit sourceUnit)
		{
			if (!IsVssEnabled) return sourceUnit;

			if (sourceUnit is VssSnapshotFile || sourceUnit is VssSnapshotFolder)
			{
				return sourceUnit;
			}

			if (sourceUnit is ContainerDataUnit containerDataUnit)
			{
				return new VssSnapshotFolder(containerDataUnit, this);
			}
			return new VssSnapshotFile(sourceUnit, this);
		}

		/// <summary>
		/// Like ConvertUnit, but with a snapshot path supplied by the caller. The file variant
		/// receives only that path, not this snapshot.
		/// </summary>
		public virtual DataUnit ConvertUnit(DataUnit sourceUnit, string snapshotPath)
		{
			if (!IsVssEnabled) return sourceUnit;

			if (sourceUnit is VssSnapshotFile || sourceUnit is VssSnapshotFolder)
			{
				return sourceUnit;
			}

			if (sourceUnit is ContainerDataUnit containerDataUnit)
			{
				return new VssSnapshotFolder(containerDataUnit, this, snapshotPath);
			}

			return new VssSnapshotFile(sourceUnit, snapshotPath);
		}

		/// <summary>
		/// Resolves the final path, finds its volume root, strips that root and prefixes the
		/// volume's snapshot device object. For example, if the final path is C:\data\a.txt with
		/// root C:\ and device object X, the remainder is data\a.txt, a separator is added, and the
		/// result is X\data\a.txt.
		/// </summary>
		public virtual string GetSnapshotPath(DataUnit dataUnit)
		{
			if (!IsVssEnabled) return dataUnit.Path();

			var finalName = Win32Api.GetFinalPathName(dataUnit.Path());
			// Reparse-point files skip the root lookup. Any null root falls back to the root of
			// the original, unresolved path.
			var volumeRoot = (dataUnit.IsContainer ? GetFolderRootPath(finalName)
										 : dataUnit.IsReparsePoint ? null : GetFileRootPath(finalName))
					??
					Path.GetPathRoot(dataUnit.Path());

			if (volumeRoot == null) return null;

			if (_components == null)
			{
				throw new InvalidOperationException("Snapshot not created");
			}

			// Throws KeyNotFoundException when the unit's volume was not added to the snapshot
			// set.
			var volumeId = _volumeIds[volumeRoot];
			var snapshotVolumeRoot = _snapshotProperties[volumeId].SnapshotDeviceObject;

			var separator = Path.DirectorySeparatorChar.ToString();
			var pathRootInfo = dataUnit.IsContainer
									? ReparsePoints.ReparsePointsUtils.GetFolderPathRoot(finalName)
									: ReparsePoints.ReparsePointsUtils.GetFilePathRoot(finalName);
			var rootOfMountedVolume = pathRootInfo.NtfsRootOrRootPath;

			if (rootOfMountedVolume.IsNullOrEmpty()) return null;

			if (Path.IsPathRooted(finalName))
			{
				finalName = finalName.Replace(rootOfMountedVolume, string.Empty);
			}

			// A separator is inserted only when the device path does not end with one and the
			// remainder does not start with one, so the two parts are never run together.
			if (!snapshotVolumeRoot.EndsWith(separator) && !finalName.StartsWith(separator))
			{
				finalName = finalName.Insert(0, separator);
			}

			return finalName.Insert(0, snapshotVolumeRoot);
		}

		/// <summary>
		/// Clears the lookups, then frees, aborts and deletes the snapshot set. _components stays
		/// set, so a later Create on this instance still throws.
		/// </summary>
		private void AbortSnapshot()
		{
			_volumeIds.Clear();
			_snapshotProperties.Clear();

			_components?.FreeWriterMetadata();
			_components?.AbortBackup();
			_components?.DeleteSnapshotSet(_snapshotSetId, true);
		}

		/// <summary>
		/// Signals backup completion and deletes this instance's snapshot set. Exceptions from
		/// these VSS calls are logged, not rethrown.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing) return;

			using (var op = this.Operation())
			{
				//Need to clean the state before disposing
				_volumeIds.Clear();
				_snapshotProperties.Clear();

				try
				{
					op.Debug("Free writers metadata...");
					_components?.FreeWriterMetadata();

					op.Debug("Send event backup complete");
					_components?.BackupComplete();


					op.Debug("Delete snapshot [{0}]", _snapshotSetId);
					// will delete snapshot generated by this application instance
					_components?.DeleteSnapshotSet(_snapshotSetId, true);
				}
				catch (Exception ex)
				{
					op.Error(ex, "An exception occurred on deletion of the VSS Snapshot. Ignoring.");
				}
			}
		}

		/// <summary>
		/// Manual and Automatic start modes both count as enabled. Only Disabled, or any exception
		/// such as a missing service, turns VSS off.
		/// </summary>
		private static bool IsServiceEnabled(string serviceName)
		{
			using (var serviceController = new System.ServiceProcess.ServiceController(serviceName))
			{
				try
				{
					return StartTypeOf(serviceController) != System.ServiceProcess.ServiceStartMode.Disabled;
				}
				catch
				{
					return false;
				}
			}
		}

		// Apart, so that a runtime without ServiceController.StartType (Mono) fails inside the
		// try above and the service counts as not enabled.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static System.ServiceProcess.ServiceStartMode StartTypeOf(System.ServiceProcess.ServiceController serviceController)
		{
			return serviceController.StartType;
		}
	}
}
