using System;
using System.Collections.Generic;
using Alphaleonis.Win32.Vss;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
	/// <summary>
	/// One snapshot set over the volumes VssBackup adds: AddVolume puts a volume in once, Copy takes
	/// the snapshots, GetRoot gives the device path of a volume's snapshot, Dispose deletes the set.
	/// </summary>
	public class Snapshot : IDisposable
	{
		private readonly IVssBackupComponents _components;
		private readonly Dictionary<string, Guid> _volumes = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
		private readonly Guid _snapshotSetId;
		private bool _disposed;

		public Snapshot(IVssBackupComponents components)
		{
			_components = components;
			_snapshotSetId = _components.StartSnapshotSet();
		}

		public void AddVolume(string volume)
		{
			if (!_volumes.ContainsKey(volume))
			{
				_volumes[volume] = _components.AddToSnapshotSet(volume);
			}
		}

		public void Copy()
		{
			_components.DoSnapshotSet();
		}

		public string GetRoot(string volume)
		{
			return _components.GetSnapshotProperties(_volumes[volume]).SnapshotDeviceObject;
		}

		public void Dispose()
		{
			if (_disposed)
				return;

			_disposed = true;
			_components.DeleteSnapshotSet(_snapshotSetId, true);
		}
	}
}
