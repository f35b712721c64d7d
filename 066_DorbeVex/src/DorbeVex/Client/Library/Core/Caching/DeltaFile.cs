/*
 * Represents a delta file in the cache, produced by running Xdelta between an existing cached base
 * file and the current target and stored at this unit's own path. Only Path and CreateDelta are
 * supported; GetSha256, Size and CreateCache throw NotSupportedException. CreateDelta has three
 * outcomes. It returns this unit on success, returns null to request a full baseline upload
 * instead, or throws DeltaGenerationException.
 */
using System;
using System.Reflection;
using Alphaleonis.Win32.Filesystem;
using Operations.Logger;
using DorbeVex.Common;
using DorbeVex.Client.Library.Pinvoke;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library.Core.Caching
{
	public class DeltaFile : CacheBackupsetFile, ICacheFile
	{
		private readonly string _originalHash;
		private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		public DeltaFile(ICache cache, INetworkManager networkManager, DataUnit target, string filePath, string originalHash)
			: base(cache, networkManager, target, filePath)
		{
			// May be null or empty, in which case the base file's hash is not checked.
			_originalHash = originalHash;
		}
		#region ICacheFile Members

		string ICacheFile.Path
		{
			get { return MyPath; }
		}

		string ICacheFile.GetSha256()
		{
			throw new NotSupportedException();
		}

		long ICacheFile.Size
		{
			get { throw new NotSupportedException(); }
		}

		DataUnit ICacheFile.CreateCache(ICancellation c)
		{
			throw new NotSupportedException();
		}

		DataUnit ICacheFile.CreateDelta(ICacheFile c)
		{
			Guard.AgainstNull(c, "c");

			// Size window: for a 100 MB target, a base below 50 MB or above 200 MB returns null,
			// and no delta is written.
			if (c.Size < Target.Size / 2)
			{
				Log.Warn("Fallback to baseline upload, due to deltafile size: {0} base file size: {1}", c.Size, Target.Size);
				return null;
			}
			//The SAN Scenario could result in a delta file larger than the target size
			//This safety was added as a reult of not being able to create smaller deltas.
			if (c.Size > 2 * Target.Size)
			{
				Log.Warn("Fallback to baseline upload, due to deltafile size: {0} base file size: {1}", c.Size, Target.Size);
				return null;
			}

			// Rejects a base file whose current hash differs from the stored one. The base hash is
			// computed only when a stored hash exists.
			if (!string.IsNullOrEmpty(_originalHash) && _originalHash != c.GetSha256())
			{
				throw new DeltaGenerationException(string.Format(Resources.DeltaFile_CreateDelta_Actual_and_stored_hashes_mismatch_for___0__, c.Path));
			}

			if (NetCon != null)
			{
				NetworkManager.OpenNetConnection(NetCon);
			}

			// Construct the file structure if it doesn't already exist.
			if (!Directory.Exists(MyFolder))
			{
				Directory.CreateDirectory(MyFolder);
			}

			string targetPath = Target.Path();
			// A temporary target is read from its own path rather than from Target.Path().
			var tFile = Target as ITemporary;
			if (tFile != null)
			{
				targetPath = tFile.Path;
			}

			if (Log.IsInfoEnabled)
			{
				Log.Info("Creating baseline in local cache [CF: {0}, TT:{1}, OP:{2}]", c.Path, targetPath, MyPath);
			}
			// Arguments are the base file, the new version and the output delta path; any non-zero
			// status is treated as an error.
			var status = Xdelta.CreateDelta(c.Path, targetPath, MyPath);

			if (status != 0)
			{
				throw new DeltaGenerationException(string.Format("Xdelta returned error: ({0}).", status));
			}

			// A zero status alone is not relied on: the output file must also exist.
			if (!File.Exists(MyPath))
			{
				throw new DeltaGenerationException("Failure creating Xdelta base for '" + Target.Path() +
												   "', please check path exists or if this error persists, please contact support.");
			}

			// Recorded only after success, so a failed delta leaves these fields unchanged.
			modificationTimeUtc = Target.ModificationTimeUtc();
			fingerprint = Target.Fingerprint; // ensure cache unit has cached the fingerprint for this revision

			if (Log.IsInfoEnabled)
			{
				Log.Info("Caching complete with success");
			}

			return this;
		}
		#endregion
	}
}
