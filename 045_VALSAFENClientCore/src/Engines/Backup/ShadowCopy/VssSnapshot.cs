/*
 * Takes a VSS shadow copy of the volumes that a backup set touches, then maps live paths and data
 * units onto that copy. The public Create collects volume roots and chooses which writers to
 * disable. It then runs the private Create, which follows the VSS backup sequence and stores
 * snapshot ids and snapshot properties in two dictionaries. ConvertUnit and GetSnapshotPath read
 * those dictionaries afterwards, so Create must run first. Dispose completes the backup and
 * deletes the snapshot set. When Create skips or fails the snapshot, it sets _noVss, so
 * IsVssEnabled becomes false and units and paths pass through unchanged.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Alphaleonis.Win32.Filesystem;
using Alphaleonis.Win32.Vss;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Win;
using Operation = Operations.Operation;
using Task = System.Threading.Tasks.Task;
using File = System.IO.File;
using System.Threading;
using VALSAFEN.BackupEngine.Tools;
using VALSAFEN.Backup.Offsite.CL.Utils;
using VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using DorbeVex.ObraLio.Contracts;
using ArrayExtensions = System.ArrayExtensions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
	public class VssSnapshot: Logged<VssSnapshot>, IVssSnapshot, IDisposable
	{
		private const string VssServiceName = "VSS";
		private IVssBackupComponents _components;
		private Guid _snapshotSetId;
		/// <summary>
		/// 86,400,000 ms is 24 hours. That is how long Initialize reuses the static writer id list
		/// before gathering it again.
		/// </summary>
		private const int WritersTimeoutMs = 86400000;
		/// <summary>
		/// Keyed by the snapshot id that AddToSnapshotSet returns. DumpSnapshotProperties fills it,
		/// and GetSnapshotPath reads the device object from it.
		/// </summary>
		private readonly Dictionary<Guid, VssSnapshotProperties> _snapshotProperties =
			new Dictionary<Guid, VssSnapshotProperties>();

		/// <summary>
		/// Maps each volume root to its snapshot id. Keys compare case-insensitively, so c:\ and
		/// C:\ find the same entry.
		/// </summary>
		private readonly Dictionary<string, Guid> _volumeIds =
			new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Set when Create has nothing to snapshot, lacks admin rights or fails. It turns
		/// ConvertUnits, both ConvertUnit overloads and GetSnapshotPath into pass-throughs.
		/// </summary>
		private bool _noVss;
		private readonly bool _isVssEnabled;
		/// <summary>
		/// Passed to AddToSnapshotSet only when ForceMicrosoftVssProvider is set in the config.
		/// </summary>
		private static readonly Guid MicrosoftVssProviderId = new Guid("b5946137-7b9f-4925-af80-51abd60b20d5");
		
		public IBackupSession BackupSession { get; }

		public bool IsVssEnabled => !_noVss && _isVssEnabled;

		/// <summary>
		/// The public constructor forces VSS on without checking the service or config.
		/// VssSnapshotEverywhere passes false to the protected constructor to get the checked
		/// decision instead.
		/// </summary>
		public VssSnapshot(IBackupSession backupSession)
			: this(backupSession, true)
		{
		}

		protected VssSnapshot(IBackupSession backupSession, bool forceVss)
		{
			BackupSession = backupSession.AgainstNull(nameof(backupSession));

			_isVssEnabled = forceVss || GetIsVssEverywhereEnabled(backupSession);
		}
		
		/// <summary>
		/// VSS is used only if the VSS service is not disabled, the config enables it, and either
		/// the backup type lacks the Restore flag or EnableVssForImageStream is set. Example: a
		/// Restore-flagged session with image streaming off gives false even when the service and
		/// config allow VSS.
		/// </summary>
		private bool GetIsVssEverywhereEnabled(IBackupSession backupSession)
		{
			var vssServiceEnabled = IsServiceEnabled(VssServiceName);
			var vssEverywhereEnabled = Config.Instance.VssEverywhereEnabled;
			var withoutStreaming = !backupSession.BackupType.HasFlag(BackupType.Restore);
			var imageStreamEnabled = ApplicationSettings.EnableVssForImageStream;
			var enabled = vssServiceEnabled && vssEverywhereEnabled && (withoutStreaming || imageStreamEnabled);
			
			Log.Info("\r\nVssServiceEnabled: {0}" +
				"\r\nVssEverywhereEnabled: {1}" +
				"\r\nBackupType: {2}" +
				"\r\nEnableVssForImageStream: {3}" +
				"\r\nDecision: {4}", vssServiceEnabled, vssEverywhereEnabled, backupSession.BackupType, imageStreamEnabled, enabled);
				
			return enabled;
		}

		/// <summary>
		/// Shared by all instances. Initialize reuses the list while it is non-empty and
		/// InitializedSw shows it is younger than WritersTimeoutMs.
		/// </summary>
		private static readonly List<Guid> WritersIds = new List<Guid>();
		private static readonly Stopwatch InitializedSw = new Stopwatch();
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
				return WritersIds;
			}
		}

		/// <summary>
		/// Errors inside the snapshot steps do not propagate. They raise an Error notification and
		/// set _noVss, so the backup continues on live files.
		/// </summary>
		public virtual void Create(IReadOnlyCollection<DataUnit> backupset, DorbeVex.Client.Library.Core.Impersonation.IWindowsUserContext impersonation, ICancellation cancellation)
		{
			if (!IsVssEnabled)
				return;
			using(var op = this.Operation())
			{
				backupset.AgainstNull(nameof(backupset));
				var volumes = GetRoots(backupset);
				// With no local roots, for example when every path is UNC, there is nothing to
				// snapshot, so VSS is switched off for this instance.
				if (!volumes.Any())
				{
					op.Info("No volumes to snapshot");
					if (backupset.All(unit => Path.IsUncPath(unit.Path())))
					{
						op.Info("All paths are UNC. VSS snapshot is not needed.");
					}
					_noVss = true;
					return;
				}

				// Records that the impersonation was logged out, so the finally block logs it back
				// on whether or not the snapshot succeeds.
				var id = false;
				try
				{
					// The snapshot needs administrator rights. A non-admin impersonated context is
					// therefore logged out, and the check is retried under the process identity.
					if (!DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.AmIAdministrator())
					{
						op.Info("I'm not an administrator. Trying to logout from current impersonation context...");
						impersonation?.Logout();
						id = true;
						if (!DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.AmIAdministrator())
						{
							op.Warn("I'm still not an administrator. Will try to continue without elevation.");
							// Returns without a snapshot and sets _noVss, so IsVssEnabled is
							// false and units and paths pass through unconverted.
							_noVss = true;
							return;
						}
					}
					var eventMessage = Resources.CreatingVssSnapshot + " " + string.Join(", ", volumes);
					// Caps the notification length: a 600-character message becomes its first 500
					// characters plus "...".
					if (eventMessage.Length > 500)
						eventMessage = eventMessage.Substring(0, 500) + "...";
					BackupSession.Bus.Event<Events.Notifications.Info>().Raise(eventMessage);

					// Writer ids must be gathered or reused first, so that GetDisabledVssWriters
					// can choose which writers to disable before the snapshot starts.
					var writersIds = Initialize(cancellation);
					var disabledVssWriters = GetDisabledVssWriters(writersIds);
					Create(volumes, VssUtils.LoadImplementation(), disabledVssWriters);
					BackupSession.Bus.Event<Events.Notifications.Info>().Raise(Resources.VssSnapshotCreated);				
				}
				catch
				{
					BackupSession.Bus.Event<Events.Notifications.Error>().Raise(Resources.VssSnapshotFailed);
					_noVss = true;
				}
				finally
				{
					if (id)
					{
						impersonation?.Logon();
					}
				}
			}
		}

		/// <summary>
		/// If the configured system writer is among the gathered writers, every other writer is
		/// disabled. For example, gathered {A, S, B} with system writer S gives {A, B}. Otherwise
		/// only the ExcludedWritersGuids are disabled, and entries that are not valid GUIDs are
		/// logged and skipped.
		/// </summary>
		private List<Guid> GetDisabledVssWriters(List<Guid> writersIds)
		{
			var disabledVssWriters = writersIds.ToList();
			if (Guid.TryParse(Config.Instance.SystemWriterGuid, out var systemWriterId) &&
				disabledVssWriters.Remove(systemWriterId))
			{
				Log.Info($"Found System VSS Writer {systemWriterId}. Will disable all other writers.");
			}
			else
			{
				Log.Info("System VSS Writer " + Config.Instance.SystemWriterGuid + " was not found. " +
					"Will use all writers (Except excluded " + string.Join(",", Config.Instance.ExcludedWritersGuids) + ".");
				disabledVssWriters = new List<Guid>();
				foreach (var writerGuid in Config.Instance.ExcludedWritersGuids)
				{
					if (Guid.TryParse(writerGuid, out var writerId))
					{
						disabledVssWriters.Add(writerId);
					}
					else
					{
						Log.Error("Invalid GUID " + writerGuid + " in ExcludedWritersGuids");
					}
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
		/// Deletes top-level *.tmp files whose base name parses as a GUID and keeps all other
		/// files. A failed delete is logged and the loop moves on to the next file.
		/// </summary>
		public static void CleanupOldVssCopies(string tempFolder)
		{			
			var log = StaticLog;
			var op = log.Operation();
			if (!Directory.Exists(tempFolder))
			{
				op.Info("No old VSS copies found. Temp folder [" + tempFolder + "] does not exist.");
				return;
			}
			var filesToDelete = Directory.GetFiles(tempFolder, "*.tmp", System.IO.SearchOption.TopDirectoryOnly)
				.Select(oldVssCopy => new
				{
					oldVssCopy,
					fileName = Path.GetFileNameWithoutExtension(oldVssCopy)
				})
				.Where(t => Guid.TryParse(t.fileName, out _))
				.Select(t => new FileInfo(t.oldVssCopy))
				.ToList();
			var totalSize = op.Operation("Calculating total size...", ()=>filesToDelete.Sum(item => item.Length));
			op.Operation("Deleting old VSS copies: " + totalSize.ToSizeString(), () =>
			{
				foreach (var item in filesToDelete)
				{
					var size = item.Length.ToSizeString();
					var fullName = item.FullName;
					try
					{
						item.Delete();
						op.Debug($"Deleting (OK) {size}: {fullName}");
					}
					catch (Exception e)
					{
						op.Error(e, $"Deleting (FAILED) {size}: {fullName}");
					}
				}
			}, filesToDelete.Count);
		}

		/// <summary>
		/// Returns ids from a cache file written within the last day; a malformed line makes
		/// Guid.Parse throw. Otherwise it gathers the ids on a background task.
		/// </summary>
		private static List<Guid> GatherWriterIds(ICancellation cancellation)
		{
			var cachePath = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "VssWritersCache.txt");
			var cacheFile = new FileInfo(cachePath);
			if (cacheFile.Exists && DateTime.Now - cacheFile.LastWriteTime < TimeSpan.FromDays(1))
			{
				return File.ReadAllLines(cachePath).Select(Guid.Parse).ToList();
			}

			var impl = VssUtils.LoadImplementation();
			// The one-minute token ends the polling loop below. StartNew checks it only before the
			// task starts.
			var cts = new CancellationTokenSource(TimeSpan.FromMinutes(1));
			List<Guid> result = null;
			var t = Task.Factory.StartNew(() =>
			{
				result = GatherWritersIds(impl, StaticLog);

			}, cts.Token);
			// Waits in one-second steps so a user cancellation is noticed quickly. The loop ends
			// on cancellation, on the one-minute limit or when the task completes.
			while (!cancellation.IsCanceled() && !cts.IsCancellationRequested && !t.IsCompleted)
			{
				Task.WaitAll(new[] { t }, TimeSpan.FromSeconds(1));
			}
			cancellation.ThrowIfCancellationRequested();
			// A null result means the task either ran past the limit or threw. Both cases are
			// reported as a writers timeout.
			if (result == null)
				throw new WaitForVssWritersTimeoutException();
			return result;
		}

		/// <summary>
		/// Uses a separate, short-lived components instance only to list writer ids. Metadata is
		/// freed in finally even if enumeration throws.
		/// </summary>
		private static List<Guid> GatherWritersIds(IVssImplementation impl, Operations.Logger.ILog log)
		{
			var result = new List<Guid>();
			using (var components = impl.CreateVssBackupComponents())
			{
				components.InitializeForBackup(null);
				log.Debug("Gathering writer metadata...");
				components.GatherWriterMetadata();
				try
				{
					result.AddRange(components.WriterMetadata.Select(t => t.WriterId));
				}
				finally
				{
					components.FreeWriterMetadata();
				}

				return result;
			}
		}

		/// <summary>
		/// Collects distinct volume roots, ignoring case. Containers and files use different root
		/// lookups, and units that yield no root are skipped.
		/// </summary>
		private static HashSet<string> GetRoots(IReadOnlyCollection<DataUnit> backupset)
		{
			backupset.AgainstNull(nameof(backupset));
			var roots = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var unit in backupset)
			{
				var path = unit.Path();
				var root =	unit.IsContainer ? GetFolderRootPath(path) : GetFileRootPath(path);
				if (!string.IsNullOrEmpty(root))
				{
					roots.Add(root);
				}
			}
			return roots;
		}

		private static string GetFolderRootPath(string path)
		{
			var pathRootInfo = ReparsePointsUtils.GetFolderPathRoot(path);
			return pathRootInfo.IsEmpty ? null : pathRootInfo.NtfsRootOrRootPath;
		}

		private static string GetFileRootPath(string path)
		{
			var pathRootInfo = ReparsePointsUtils.GetFilePathRoot(path);
			return pathRootInfo.IsEmpty ? null : pathRootInfo.NtfsRootOrRootPath;
		}

		/// <summary>
		/// Runs the VSS steps in order: initialize, disable writers, gather metadata, start the
		/// set, add each volume, set the backup state, prepare, take the snapshot, then read the
		/// properties.
		/// </summary>
		private void Create(HashSet<string> volumes, IVssImplementation impl, List<Guid> disabledVssWriters)
		{
			volumes.AgainstNull(nameof(volumes));
			impl.AgainstNull(nameof(impl));
			using (var op = this.Operation())
			{
				if (!volumes.Any())
				{
					op.Info("No volumes to snapshot");
					return;
				}

				// Allows one snapshot per instance. _components stays set even after an abort, so
				// a second call throws.
				if (_components != null)
				{
					throw op.ErrorEx(new InvalidOperationException("Snapshot already created"));
				}

				var components = impl.CreateVssBackupComponents();
				// Stored before any VSS call, so Dispose can release it even if a later step
				// throws.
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
						var snapshotId = op.Operation($"Add to snapshot [{volume}]", () =>
						{
							return Config.Instance.ForceMicrosoftVssProvider
								? components.AddToSnapshotSet(volume, MicrosoftVssProviderId)
								: components.AddToSnapshotSet(volume);
						});														
						op.Debug("Ok. VolumeId=[{0}]", snapshotId);
						// Saved per volume so DumpSnapshotProperties and GetSnapshotPath can find
						// that volume's snapshot.
						_volumeIds[volume] = snapshotId;						
					}
					// Copy backup, with no component selection, no bootable system state and no
					// partial-file support.
					op.Operation("Set backup state...", () => components.SetBackupState(false, false, VssBackupType.Copy, false));
					op.Operation("Prepare for backup...", () => components.PrepareForBackup());
					op.Operation("Do snapshot set...", () => components.DoSnapshotSet());				
					DumpSnapshotProperties(volumes);
				}
				catch (Exception ex)
				{
					// Aborts and clears the maps, then rethrows to the public Create, which
					// converts the error into _noVss.
					op.Error(ex, ex.Message);
					AbortSnapshot();
					throw;
				}
			}
		}

		/// <summary>
		/// A failure to disable writers is logged and ignored, so the snapshot proceeds with those
		/// writers still active.
		/// </summary>
		private void DisableVssWriters(List<Guid> disabledVssWriters, IVssBackupComponents components)
		{
			
			using (var op = this.Operation())
			{
				if (!disabledVssWriters.AnySafe())
				{
					return;
				}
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
		/// Fills _snapshotProperties, which GetSnapshotPath needs for the device object. Every root
		/// must already have an id in _volumeIds, or the lookup throws KeyNotFoundException.
		/// </summary>
		private void DumpSnapshotProperties(IEnumerable<string> roots)
		{
			using (var op = this.Operation())
			{
				if (_components == null)
				{
					throw op.ErrorEx(new InvalidOperationException("Snapshot not created"));
				}

				var volumeIds = roots.Select(root => _volumeIds[root]);
				foreach (var volumeId in volumeIds)
				{
					op.Debug("Get properties for volume[{0}]...", volumeId);
					var properties = _snapshotProperties[volumeId] = _components.GetSnapshotProperties(volumeId);
					op.Debug("Ok");
					op.Info("VssSnapshotProperties:{0}{1}", Environment.NewLine, properties.DumpProperties());
				}			
			}
		}

		public virtual IReadOnlyCollection<DataUnit> ConvertUnits(IReadOnlyCollection<DataUnit> sourceUnits)
		{
			if (!IsVssEnabled)
				return sourceUnits;
			return sourceUnits.Select(ConvertUnit).ToArray();
		}


		public virtual DataUnit ConvertUnit(DataUnit sourceUnit)
		{
			if (!IsVssEnabled)
				return sourceUnit;
			// Units that are already converted are returned as they are, so converting twice does
			// not wrap twice.
			if (sourceUnit is VssSnapshotFile || sourceUnit is VssSnapshotFolder)
				return sourceUnit;
			if (sourceUnit is ContainerDataUnit folder)
				return new VssSnapshotFolder(folder, this);

			return new VssSnapshotFile(sourceUnit, this);
		}
		
		/// <summary>
		/// Works like the one-argument form, but hands an explicit snapshot path to the wrapper.
		/// </summary>
		public virtual DataUnit ConvertUnit(DataUnit sourceUnit, string snapshotPath)
		{
			if (!IsVssEnabled)
				return sourceUnit;
			if (sourceUnit is VssSnapshotFile || sourceUnit is VssSnapshotFolder)
				return sourceUnit;
			if (sourceUnit is ContainerDataUnit folder)
				return new VssSnapshotFolder(folder, this, snapshotPath);

			return new VssSnapshotFile(sourceUnit, snapshotPath);
		}

		/// <summary>
		/// Resolves the final path, finds its root, and looks up the snapshot id and device object
		/// for that root. It then removes the root from the path and prefixes the device object.
		/// Example: resolved C:\Data\a.txt with root C:\ and device object D gives D followed by
		/// \Data\a.txt.
		/// </summary>
		public virtual string GetSnapshotPath(DataUnit dataUnit)
		{
			if (!IsVssEnabled)
				return dataUnit.Path();
			var fullPath = DorbeVex.Client.Library.Pinvoke.Win32Api.GetFinalPathName(dataUnit.Path());
			string root = null;
			if (dataUnit.IsContainer)
				root = GetFolderRootPath(fullPath);
			else if (!dataUnit.IsReparsePoint)
				root = GetFileRootPath(fullPath);
			// Reparse-point files skip the root lookup above, so they fall back here to the root
			// of the unresolved path.
			if (root == null)
				root = Path.GetPathRoot(dataUnit.Path());
			if (root == null)
				return null;
			if (_components == null)
			{
				throw new InvalidOperationException("Snapshot not created");
			}

			// A root that Create did not snapshot throws KeyNotFoundException here.
			var snapshotId = _volumeIds[root];
			var localPath = _snapshotProperties[snapshotId].SnapshotDeviceObject;
			var slash = Path.DirectorySeparatorChar.ToString();
			var pathRootInfo = dataUnit.IsContainer
				? ReparsePointsUtils.GetFolderPathRoot(fullPath)
				: ReparsePointsUtils.GetFilePathRoot(fullPath);
			var ntfsRoot = pathRootInfo.NtfsRootOrRootPath;
			if  (ntfsRoot.IsNullOrEmpty())
			{
				return null;
			}
			if (Path.IsPathRooted(fullPath))
			{
				// Removing the NTFS root leaves a path relative to the volume, ready to append to
				// the device object.
				fullPath = fullPath.Replace(ntfsRoot, string.Empty);
			}

			// Inserts a separator between the device object and the path when neither side already
			// has one.
			if (!localPath.EndsWith(slash) && !fullPath.StartsWith(slash))
			{
				fullPath = fullPath.Insert(0, slash);
			}
			return fullPath.Insert(0, localPath);
		}

		/// <summary>
		/// Clears both lookup maps, then frees writer metadata, aborts the backup and force-deletes
		/// the snapshot set.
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
		/// Unlike AbortSnapshot, this sends BackupComplete before deleting the set. VSS errors are
		/// logged and swallowed so cleanup does not throw.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			using (var op = this.Operation())
			{
				_volumeIds.Clear();
				_snapshotProperties.Clear();
				try
				{
					op.Debug("Free writers metadata...");
					_components?.FreeWriterMetadata();
					op.Debug("Send event backup complete");
					_components?.BackupComplete();
					op.Debug($"Delete snapshot [{_snapshotSetId}]");
					_components?.DeleteSnapshotSet(_snapshotSetId, true);
				}
				catch (Exception e)
				{
					op.Error(e, "An exception occurred on deletion of the VSS Snapshot. Ignoring.");
				}

			}
		}

		/// <summary>
		/// Returns true unless the service's start type is Disabled. Any error while reading it,
		/// such as a missing service, returns false.
		/// </summary>
		private static bool IsServiceEnabled(string serviceName)
		{
			using (var sc = new ServiceController(serviceName))
			{
				try
				{
					var isDisabled = sc.StartType == ServiceStartMode.Disabled;
					return !isDisabled;
				}
				catch
				{
					return false;
				}
			}
		}
	}
}
