/*
 * Runs a Volume Shadow Copy backup session through AlphaVSS for one chosen VSS writer. The
 * constructor enumerates all writers, records their ids, and keeps a second backup-components
 * instance, disabling other writers where it can. Callers then add components, create a snapshot
 * over the volumes of given files, call PreBackup to set backup state and copy the snapshot, and
 * read files through paths mapped onto the snapshot volume. FinishBackup, also reached through
 * Dispose, reports per-component success in component mode, calls BackupComplete and releases the
 * snapshot and components. The flags _isBackupState and _backupCanBeAborted track which phase the
 * session is in.
 */
using Alphaleonis.Win32.Vss;
using Operations;
using VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
	/// <summary>
	/// IDisposable implementation for VSS backup routine
	/// </summary>
	public class VssBackup : Logged, IVssBackup, IDisposable
	{
		/// <summary>
		/// Decides whether components are reported to writers and when writer metadata is freed: in
		/// CreateSnapshot when false, in FinishBackup when true.
		/// </summary>
		private readonly bool _componentMode = false;

		/// <summary>
		/// Passed to SetBackupSucceeded for each backed-up component in FinishBackup; stays false
		/// unless SetBackupSucceeded is called first.
		/// </summary>
		private bool _backupSucceeded = false;
		/// <summary>
		/// Set in PreBackup and cleared only after BackupComplete succeeds; decides whether
		/// FinishBackup calls BackupComplete.
		/// </summary>
		private bool _isBackupState = false;
		/// <summary>
		/// True only from CreateSnapshot until PreBackup ends; volatile, so AbortBackup reads the
		/// latest value even when called from another thread.
		/// </summary>
		private volatile bool _backupCanBeAborted = false;

		private Snapshot _snapshot = null;
		private List<string> _backedUpComponents = new List<string>();
		/// <summary>
		/// Ids of every writer reported in Init, enabled or not; WriterExists reads this set.
		/// </summary>
		private readonly HashSet<Guid> _writersIds = new HashSet<Guid>();
		/// <summary>
		/// Created in Init and kept for the whole session; FinishBackup disposes it and sets it to
		/// null.
		/// </summary>
		private IVssBackupComponents _vssBackupComponents = null;

		#region constructor
		/// <summary>
		/// <para>Ctor</para>
		/// </summary>
		/// <param name="componentMode">[true] 'snapshot -> component' backup mode, [false] - 'full file backup' mode</param>
		/// <param name="vssWriterId">Id of a VSS writer</param>
		public VssBackup(bool componentMode, Guid vssWriterId)
		{
			// Init matches writers by this id, so an empty one is rejected before any VSS call.
			if (vssWriterId == Guid.Empty)
			{
				throw new ArgumentException("vssWriterId cannot be empty. Please specify the Id of the VSS writer to use.");
			}

			_componentMode = componentMode;
			VssWriterId = vssWriterId;
			// VssWriterId must be assigned before Init runs, because Init compares each writer
			// against it; the returned name is null when no writer has that id.
			VssWriterName = this.Init(VssUtils.LoadImplementation());
		}
		#endregion

		#region Initialization
		/// <summary>
		/// <para>Inits the object</para>
		/// </summary>
		/// <returns>[null] - there were no required writer; [!null] - name of the required VSS Writer</returns>
		protected virtual string Init(IVssImplementation vssImpl)
		{
			List<Guid> writersIdsToDisable = new List<Guid>();
			String writerName = null;
			bool writerFound = false;

			Log.Info("Initializing for backup...");
			// This first instance only enumerates writers and is disposed right away; the instance
			// kept for the session is created after it.
			using (IVssBackupComponents vss = vssImpl.CreateVssBackupComponents())
			{
				vss.InitializeForBackup(null);

				Log.Info("Gathering writer metadata...");
				vss.GatherWriterMetadata();

				foreach (var writerInfo in vss.WriterMetadata)
				{
					var writerIdInfo = writerInfo.WriterId;

					_writersIds.Add(writerIdInfo);

					if (writerIdInfo == VssWriterId)
					{
						writerFound = true;
						writerName = writerInfo.WriterName;

						Log.Info("Found VSS Writer=[{0}], id=[{1}]", writerName, writerIdInfo);
					}
					else
					{
						writersIdsToDisable.Add(writerIdInfo);
					}
				}

				vss.FreeWriterMetadata();
			}

			_vssBackupComponents = vssImpl.CreateVssBackupComponents();
			_vssBackupComponents.InitializeForBackup(null);

			// disbale other writers
			if (!writerFound && VssWriterId != OperationTypeWriterId.ExchangeWriterId)
			{
				try
				{
					Log.Info("Disabling MS Exchange writer...");
					_vssBackupComponents.DisableWriterClasses(new Guid[] { OperationTypeWriterId.ExchangeWriterId });
				}
				catch (Exception ex)
				{
					Log.Warn(ex);
				}
			}

			if (!writerFound && VssWriterId != OperationTypeWriterId.MsSqlWiterId)
			{
				try
				{
					Log.Info("Disabling MS SQL writer...");
					_vssBackupComponents.DisableWriterClasses(new Guid[] { OperationTypeWriterId.MsSqlWiterId });
				}
				catch (Exception ex)
				{
					Log.Warn(ex);
				}
			}

			// When the writer is found, every other writer id is disabled in one call; a failure
			// is only logged and the session goes on.
			if (writerFound && writersIdsToDisable.Count > 0)
			{
				try
				{
					Log.Info("Disabling other [{0}] writers...", writersIdsToDisable.Count);
					_vssBackupComponents.DisableWriterClasses(writersIdsToDisable.ToArray());
					Log.Info("Ok");
				}
				catch (Exception ex)
				{
					// what if other no-GUID writers (not exchange / not ms sql) enabled?
					Log.Warn(ex, "Failed to disable writers.");
				}
			}
			else
			{
				// Reached when the writer was not found, or when it was found but was the only
				// writer.
				Log.Warn("Will work with all available VSS Writers.", VssWriterId);
			}

			// Metadata and status are gathered after disabling; AddComponent, GetComponents,
			// WriterIsStable and FinishBackup all read them.
			_vssBackupComponents.GatherWriterMetadata();
			_vssBackupComponents.GatherWriterStatus();

			return writerName;
		}
		#endregion

		#region IDisposable implementation
		/// <summary>
		/// Call before Dispose or FinishBackup; otherwise each component is reported to its writer
		/// as failed.
		/// </summary>
		public void SetBackupSucceeded()
		{
			_backupSucceeded = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// FinishBackup releases resources at its end, so the catch only releases them when it
		/// threw before reaching that point; disposing is not used.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			try
			{
				FinishBackup();
			}
			catch (Exception ex)
			{
				Log.Error(ex);

				if (_snapshot != null)
				{
					_snapshot.Dispose();
					_snapshot = null;
				}

				if (_vssBackupComponents != null)
				{
					_vssBackupComponents.Dispose();
					_vssBackupComponents = null;
				}
			}
		}

		/// <returns>[true] - VSS writer was notified for successful finishing of backup operation; [false] - some error occured in VSS processing</returns>
		public virtual bool FinishBackup()
		{
			bool result = false;

			Log.Debug("FinishBackup started, [vssBackupComponents != null = {0}], [isBackupState = {1}], [componentMode = {2}] ", (_vssBackupComponents != null), _isBackupState, _componentMode);

			// A null components object means the session was already finished, so nothing is
			// reported and result stays false.
			if (_vssBackupComponents != null)
			{
				if (_isBackupState)
				{
					// Only components recorded by AddComponent are reported, matched by name
					// without regard to case.
					if (_componentMode)
					{
						foreach (var writer in _vssBackupComponents.WriterMetadata)
						{
							foreach (var component in writer.Components)
							{
								if (_backedUpComponents.Contains(component.ComponentName, StringComparer.InvariantCultureIgnoreCase))
								{
									Log.Debug("vssBackupComponents.SetBackupSucceeded({0}, {1}, {2}, {3}, {4}, {5})", writer.InstanceId, writer.WriterId, component.Type, component.LogicalPath, component.ComponentName, _backupSucceeded);
									_vssBackupComponents.SetBackupSucceeded(writer.InstanceId, writer.WriterId, component.Type, component.LogicalPath, component.ComponentName, _backupSucceeded);
								}
							}
						}

						Log.Debug("vssBackupComponents.FreeWriterMetadata()");
						_vssBackupComponents.FreeWriterMetadata();
					}

					// A VssBadStateException is logged and leaves result false; any other
					// exception propagates to the caller or to Dispose.
					try
					{
						Log.Debug("vssBackupComponents.BackupComplete()");
						_vssBackupComponents.BackupComplete();
						_isBackupState = false;
						result = true;
					}
					catch (VssBadStateException ex)
					{
						Log.Error(ex);
					}
				}
				else
				{
					// Outside backup state, component mode still holds the writer metadata, so it
					// is freed here; full-file mode freed it in CreateSnapshot.
					if (_componentMode)
					{
						Log.Debug("vssBackupComponents.FreeWriterMetadata()");
						_vssBackupComponents.FreeWriterMetadata();
						result = true;
					}
				}
			}

			// Cleanup runs whatever the result, so a second call finds both fields null and
			// returns false.
			if (_snapshot != null)
			{
				_snapshot.Dispose();
				_snapshot = null;
			}

			if (_vssBackupComponents != null)
			{
				_vssBackupComponents.Dispose();
				_vssBackupComponents = null;
			}

			Log.Debug("FinishBackup completed, result = {0}", result);
			return result;
		}

		public void AbortBackup()
		{
			// Acts only in the window opened by CreateSnapshot and closed by PreBackup; outside it
			// the call just logs.
			if (_backupCanBeAborted)
			{
				// A local copy keeps the null check and the call on the same object if
				// FinishBackup nulls the field meanwhile.
				IVssBackupComponents backupComponents = _vssBackupComponents;
				if (backupComponents != null)
				{
					Log.Warn("Aborting active VSS backup");
					backupComponents.AbortBackup();
					Log.Debug("Backup is aborted");
					return;
				}
			}

			Log.Info("There is no active VSS backup to abort");
		}
		#endregion

		#region Snapshot create/access
		public void CreateSnapshot(IEnumerable<string> filesList)
		{
			using (var opCreateSnapshot = this.Operation(0, "CreateSnapshot"))
			{
				Guard.AgainstNull(filesList, "filesList");

				// Full-file mode has no further use for writer metadata, so it is freed before the
				// snapshot is built.
				if (!_componentMode)
				{
					_vssBackupComponents.FreeWriterMetadata();
				}

				// PreBackup, GetFileSnapshotPath and OpenStream all depend on this snapshot
				// existing.
				_snapshot = new Snapshot(_vssBackupComponents);

				_backupCanBeAborted = true;

				opCreateSnapshot.Debug("backupCanBeAborted = true");

				try
				{
					foreach (string file in filesList)
					{
						string fileForFormatting = file.EscapeCharsForFormatting();

						opCreateSnapshot.Operation(@"Trying add to snapshot %'{0}'...".F(fileForFormatting), subOp =>
						{
							subOp.Debug(@"GetPathRoot for: '{0}'", fileForFormatting);
							// Each file is reduced to its NTFS or volume root and that root is
							// added to the snapshot; files with an empty root are skipped.
							var rootInfo = ReparsePointsUtils.GetFilePathRoot(file);// this is {NTFS root,volume root}		

							if (opCreateSnapshot.IsDebugEnabled)
							{
								subOp.Debug(@"rootInfo.NTFSRootOrRootPath: '{0}'", rootInfo.NtfsRootOrRootPath.EscapeCharsForFormatting());
							}

							if (rootInfo.IsEmpty == false)
							{
								_snapshot.AddVolume(rootInfo.NtfsRootOrRootPath);
							}
						});
					}
				}
				catch
				{
					// A failure while adding volumes aborts the backup and is rethrown to the
					// caller.
					this.AbortBackup();
					// Rethrowing keeps the original exception and stack for the caller.
					throw;
				}	
			}
		}

		public void AddComponent(string componentName)
		{
			Guard.AgainstNullOrEmpty(componentName, "componentName");

			// The list accumulates across calls, so FinishBackup reports every component
			// matched by any call. Names match case-insensitively, and only selectable
			// components of the chosen writer count.
			foreach (IVssExamineWriterMetadata writer in _vssBackupComponents.WriterMetadata)
			{
				if (writer.WriterId.Equals(VssWriterId))
				{
					foreach (IVssWMComponent component in writer.Components)
					{
						if (component.Selectable)
						{
							if (component.ComponentName.Equals(componentName, StringComparison.InvariantCultureIgnoreCase))
							{
								_vssBackupComponents.AddComponent(writer.InstanceId, writer.WriterId, component.Type, component.LogicalPath, component.ComponentName);
								_backedUpComponents.Add(component.ComponentName);
							}
						}
					}
				}
			}
		}

		public void PreBackup(VssBackupType backupType)
		{
			try
			{
				// Arguments: select components only in component mode, include bootable system
				// state, the given backup type, and no partial-file support.
				_vssBackupComponents.SetBackupState(_componentMode, true, backupType, false);
				// Set before PrepareForBackup so that if a later step throws, FinishBackup still
				// calls BackupComplete.
				_isBackupState = true;
				_vssBackupComponents.PrepareForBackup();
				_snapshot.Copy();
			}
			finally
			{
				
				// The abort window closes whether the snapshot copy succeeded or threw.
				_backupCanBeAborted = false;
				Log.Debug("backupCanBeAborted = false");
			}
		}
		#endregion

		#region IVssBackup
		public Guid VssWriterId { get; }
		public string VssWriterName { get; }
		public bool WriterExists(Guid id) { return _writersIds.Contains(id); }

		public bool FileExists(string localPath)
		{
			using (var opOpenStream = this.Operation(@"FileExists: " + localPath.EscapeCharsForFormatting()))
			{
				string snapshotPath = this.GetFileSnapshotPath(localPath);
				opOpenStream.Debug(@"SnapshotPath: {0}", snapshotPath.EscapeCharsForFormatting());

				// A null or empty path means no root could be resolved, so the file is reported
				// missing.
				if (snapshotPath.IsNullOrEmpty())
				{
					return false;
				}

				bool result = Alphaleonis.Win32.Filesystem.File.Exists(snapshotPath);

				opOpenStream.Debug(@"FileExists: {0}", result);
				return result;
			}
		}

		public string GetFileSnapshotPath(string localPath)
		{
			char dirSep = Path.DirectorySeparatorChar;
			var dirSepStr = dirSep.ToString();

			// localPath is, for example:
			//  'D:\VALSAFEN\BackupServer\Applications\24\TEMPLATEDB_7e2f74_533_D..12_17-10-14\TEMPLATEDB_default/1/0/0/0/DS_104_LNX
			var rootInfo = ReparsePointsUtils.GetFilePathRoot(localPath);// this is {NTFS root, volume root}

			// Null here also reaches OpenStream, which passes it straight to File.OpenRead.
			if (rootInfo.IsEmpty)
			{
				return null;
			}

			// for example:
			//  rootInfo.NTFSRootOrRootPath = 'D:\VALSAFEN\BackupServer\Applications\24\TEMPLATEDB_7e2f74_533_D..12_17-10-14\TEMPLATEDB_default/1/0/0/0/DS_104_LNX'
			//  rootInfo.rootPath = '/1/0/0/0/DS_104_LNX'
			var snapshotVolume = _snapshot.GetRoot(rootInfo.NtfsRootOrRootPath);

			// Only rooted paths lose their root prefix; relative paths are appended to the
			// snapshot volume unchanged.
			if (Path.IsPathRooted(localPath))
			{
				// change path to remove rooted path and separator char
				//     ( previously: D:\VALSAFEN\BackupServer\Applications\24\TEMPLATEDB_7e2f74_533_D..12_17-10-14\TEMPLATEDB_default/)
				// localPath will become:
				//     1/0/0/0/DS_104_LNX/etc/defaults/script.txt
				localPath = localPath.Replace(rootInfo.RootPath, String.Empty, StringComparison.OrdinalIgnoreCase);
			}

			// Adds one separator only when neither side has one, e.g. volume 'V' and 'dir\f.txt'
			// give 'V\dir\f.txt'.
			if (!snapshotVolume.EndsWith(dirSepStr) && !localPath.StartsWith(dirSepStr))
			{
				localPath = localPath.Insert(0, dirSepStr);
			}

			// snapshotPath contains:
			//  1/0/0/0/DS_104_LNX/etc/defaults/script.txt
			return localPath.Insert(0, snapshotVolume);
		}

		public Stream OpenStream(string localPath)
		{
			// No own checks: a path with no root gives OpenRead a null path, and a missing file
			// fails there.
			return Alphaleonis.Win32.Filesystem.File.OpenRead(GetFileSnapshotPath(localPath));
		}
		#endregion

		public virtual bool WriterIsStable()
		{
			// Uses the status gathered in Init, so it reflects the writer state at that time; true
			// if any entry for this class id is Stable.
			return _vssBackupComponents.WriterStatus.Any(status => status.ClassId.Equals(VssWriterId) && status.State == VssWriterState.Stable);
		}

		public virtual IList<IVssWMComponent> GetComponents()
		{
			// Returns the components of the first writer with the chosen id, or an empty list if
			// none was reported.
			foreach (var writer in _vssBackupComponents.WriterMetadata)
			{
				if (writer.WriterId.Equals(VssWriterId))
				{
					Log.Info("Getting Data for the Writer {0}=[{1}]", writer.WriterName, writer.WriterId);
					return writer.Components;
				}
			}

			return new List<IVssWMComponent>();
		}
	}
}
