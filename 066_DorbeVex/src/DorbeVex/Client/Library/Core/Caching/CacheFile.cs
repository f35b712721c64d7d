using System;
using System.IO;
using System.Reflection;
using Alphaleonis.Win32.Filesystem;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using Path = System.IO.Path;
using File = Alphaleonis.Win32.Filesystem.File;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;

namespace DorbeVex.Client.Library.Core.Caching
{
	public class CacheFile : CacheBackupsetFile, ICacheFile
	{
		private readonly IFingerprintCalculator _fingerprintCalculator;
		private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// -1 marks the size as not yet read; the first read of Size caches the on-disk length, so
		/// later changes to the file are not seen.
		/// </summary>
		private long _size = -1;

		public CacheFile(ICache cache, INetworkManager networkManager, IFingerprintCalculator fingerprintCalculator, DataUnit target, string filePath)
			: base(cache, networkManager, target, filePath)
		{
			_fingerprintCalculator = Guard.AgainstNull(fingerprintCalculator, "fingerprintCalculator");
		}
		#region ICacheFile Members

		string ICacheFile.Path
		{
			get { return MyPath; }
		}

		string ICacheFile.GetSha256()
		{
			var fingerprint = _fingerprintCalculator.Compute(this);
			return fingerprint.Hash;
		}

		long ICacheFile.Size
		{
			get
			{
				if (_size == -1)
				{
					// A network cache location needs its connection opened before FileInfo can
					// reach the path.
					if (NetCon != null)
					{
						NetworkManager.OpenNetConnection(NetCon);
					}
					_size = new FileInfo(MyPath).Length;
				}
				return _size;
			}
		}

		DataUnit ICacheFile.CreateCache(ICancellation c)
		{
			Guard.AgainstNull(c, "c");

			if (Log.IsInfoEnabled)
			{
				Log.Info("Caching target at path location: {0}", MyPath);
			}

			if (NetCon != null)
			{
				NetworkManager.OpenNetConnection(NetCon);
			}

			// Construct the file structure if it doesn't already exist.
			// NB: The "if" check is a micro-optimisation to prevent concurrent access to the same directory
			// on the network. This directory will usually exist already, so we don't need to touch it).
			// N.B. If the cachePath is a UNC root, we never need to create the directory.
			string root = Path.GetPathRoot(MyFolder);
			// Only a UNC share root equal to the cache folder counts as a root, and that can't be
			// created, so creation is skipped for it.
			bool isRoot = !string.IsNullOrWhiteSpace(root) &&
						  root.IsUnc() &&
						  root.Equals(MyFolder, StringComparison.OrdinalIgnoreCase);
			bool exists = Directory.Exists(MyFolder);
			if (!exists && !isRoot)
			{
				Directory.CreateDirectory(MyFolder);
			}

			using (Stream sIn = Target.OpenRead())
			using (Stream sOut = File.Open(MyPath, FileMode.Create, FileAccess.Write))
			{
				int read;
				// Copies in 1 MB chunks, so a cancel request is noticed at most one chunk late.
				var buffer = new byte[1024 * 1024];

				while ((read = sIn.Read(buffer, 0, buffer.Length)) > 0)
				{
					// On cancel the partial file is left at MyPath, since FileMode.Create already
					// truncated it.
					if (c.IsCanceled())
						throw new OperationCanceledException();

					sOut.Write(buffer, 0, read);
				}
			}

			// The modification time and fingerprint are taken from the target after the copy, so
			// they describe the revision just cached.
			modificationTimeUtc = Target.ModificationTimeUtc();
			fingerprint = Target.Fingerprint; // ensure cache unit has cached the fingerprint for this revision

			if (Log.IsInfoEnabled)
			{
				Log.Info("Caching complete with success");
			}

			return this;
		}

		/// <summary>
		/// A plain cached copy cannot build a delta; DeltaFile supplies that operation.
		/// </summary>
		DataUnit ICacheFile.CreateDelta(ICacheFile c)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
