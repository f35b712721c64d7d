/*
 * Caches copies of files for upload and tracks which local copies to delete afterwards. Baselines
 * pass the filter, are built by the factory and held in a set of pending bases. Confirm hands an
 * uploaded base to Add, which updates the cache table or queues copies for deletion. Cleanup
 * deletes the queued non-anonymous copies, and Dispose deletes bases never confirmed. Deltas are
 * never produced, and Keep, Invalidate, Map and the forget methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.Client.Library.Events.Notifications;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core.Caching
{
	public sealed class ReuploadFileCache : Logged, ICache, IDisposable
	{
		public DataUnit CreateDeltaOrBaseline(DataUnit unit)
		{
			// Always a full copy; delta generation is not attempted.
			return CreateBaselineImpl(unit);
		}

		public DataUnit CreateBaseline(DataUnit unit)
		{
			return CreateBaselineImpl(unit);
		}
		DataUnit CreateBaselineImpl(DataUnit unit)
		{
			Guard.AgainstNull(unit, "unit");
			if (Log.IsDebugEnabled)
			{
				Log.Debug("CreateBaseline ({0}): ", unit.PathWeak());
			}
			// A unit rejected by the filter returns null without touching the bus or the pending
			// set.
			if (!_filter.CanCache(unit))
				return null;

			return CreateTimedCacheFile(unit);
		}

		private DataUnit CreateTimedCacheFile(DataUnit unit)
		{
			try
			{
				if (Log.IsInfoEnabled)
				{
					Log.Info("Caching File ({0})", unit.Path());
				}

				ICacheFile cacheFile = _factory.NewCacheFile(unit);
				// Tracked before the copy starts, so a partly written file left by cancellation or
				// failure is still removed by Dispose.
				_bases.Add(cacheFile);

				_bus.Event<FileStatusChanged>().Raise(unit.Path(), FileStatus.Queued);

				// currently emulating cache box, therefore only raise queued events
				_bus.Event<FileStarted>().Raise(unit.Path(), unit.Size, FileStatus.Queued);

				return cacheFile.CreateCache(_session.SessionCancellation);
			}
			catch (OperationCanceledException ex)
			{
				// Cancellation is only logged, while other failures also raise a Warn event. In
				// both cases the caller gets null.
				Log.Warn(ex.Message);
			}
			catch (Exception ex)
			{
				_bus.Event<Warn>().Raise(string.Format(Resources.Cache_CreateBaselineImpl_Cannot_cache__0__1_EventMsg, unit.Path(), ex.Message));
				Log.Error(ex, "Unable to create cached file for path: {0}", unit.Path());
			}
			return null;
		}

		public void Keep(DataUnit unit, bool force = false)
		{
		}

		public void Invalidate(DataUnit unit)
		{
		}

		public IEnumerable<string> CachedFileNames
		{
			get { return Enumerable.Empty<string>(); }
		}

		public void ForgetFiles(IReadOnlyCollection<string> localFilePaths)
		{
			return;
		}

		public void ForgetFolders(IReadOnlyCollection<string> localFolderPaths)
		{
			return;
		}

		public void Confirm(DataUnit unit)
		{
			Guard.AgainstNull(unit, "unit");
			// Units that are not ICacheFile, and cache files not pending in this instance, are
			// ignored.
			var rcf = unit as ICacheFile;
			if (rcf != null) // this unit was cached on our behalf
			{
				if (Log.IsInfoEnabled)
				{
					Log.Info("Finished uploading from cache: {0}", rcf.Path);
				}
				if (_bases.Contains(rcf))
				{
					// The record starts anonymous, and leaving the pending set means Dispose no
					// longer deletes this copy.
					Add(new Cache.CacheRecord {IsAnonymous = true, Path = unit.Path(), LocalPath = rcf.Path, Length = unit.ID, Hash = unit.Fingerprint?.Hash});
					_bases.Remove(rcf);
				}
			}
		}

		public void Map(DataUnit unit, string hash, long id)
		{
		}

		private void Add(Cache.CacheRecord record)
		{
			// Serialises Add so the lookup-then-update sequence and the shared deletion list are
			// not interleaved between threads.
			lock (_lock)
			{
				using (IDbConnection connection = _database.NewConnection())
				using (IDbCommand command = connection.CreateCommand())
				{
					connection.Open();
					using (IDbTransaction t = connection.BeginTransaction())
					{
						IEnumerable<DatabaseRow> res = _database.ExecuteReader("select * from cache where account = ? and remotePath = ?",
							_account, record.Path);
						DatabaseRow row = res.FirstOrDefault();
						if (row != null)
						{
							Cache.CacheRecord localRecord = GetCacheRecord(row);
							int res2 = _database.ExecuteScalar<int>(
								"select locked from cache where account = ? and id = ?",
								_account, localRecord.LocalPath);
							// When the earlier local copy's row is locked, that copy is queued;
							// being non-anonymous, Cleanup deletes it.
							if (res2 == 1)
							{
								_itemsToDelete.Add(localRecord);
							}
							// The existing row is repointed at the new local copy, its length and
							// hash.
							command.CommandText =
								"update cache set id = ?, length = ?, hash = ? where account = ? and remotePath = ?";
							_database.ExecuteNonQuery(command, record.LocalPath, record.Length, record.Hash,
								_account, record.Path);
						}
						else
						{
							// With no existing row for this remote path, nothing is written. The
							// new copy is made non-anonymous and queued, so Cleanup deletes it.
							record.IsAnonymous = false;
							if (Log.IsDebugEnabled)
							{
								Log.Debug("Found new record, adding to cache list: {0}", record.Path);
							}
							_itemsToDelete.Add(record);
						}
						t.Commit();
					}
				}
			}
		}

		public void Cleanup()
		{
			using (OperationExt.Operation(this))
			{
				// Anonymous records are skipped, but every record is cleared from the list
				// afterwards.
				foreach (Cache.CacheRecord record in _itemsToDelete)
				{
					if (!record.IsAnonymous)
						_remover.DeleteFile(record.LocalPath);
				}
				_itemsToDelete.Clear();
			}
		}

		public void Dispose()
		{
			using (OperationExt.Operation(this))
			{
				// Only bases still pending are deleted, and the set is then replaced with an empty
				// one.
				foreach (var res in _bases)
				{
					_remover.DeleteFile(res.Path);
				}
				_bases = new HashSet<ICacheFile>();
			}
		}
		#region Static

		public static ICache New(IBackupSession session, IDatabase database, IFileRemover remover = null,
					ICacheFilter filter = null, ICacheFactory factory = null)
		{
			// A missing remover or filter defaults to a CacheFileRemover and a CacheFilter built
			// from the session's account cache level. A missing factory is built in the
			// constructor.
			return new ReuploadFileCache(
				session,
				database,
				remover ?? new CacheFileRemover(session.NetworkManager),
				filter ?? new CacheFilter(session.Account.CacheLevel),
				factory);
		}

		internal static Cache.CacheRecord GetCacheRecord(DatabaseRow row)
		{
			// The id column holds the local path; Length is not read and keeps its default.
			return new Cache.CacheRecord
			{
				Path = row.As<string>("remotePath"),
				IsAnonymous = false,
				LocalPath = row.As<string>("id"),
				Hash = row.As<string>("hash")
			};
		}
		#endregion

		private readonly IDatabase _database;
		private readonly IFileRemover _remover;
		private readonly ICacheFilter _filter;
		private readonly ICacheFactory _factory;
		private readonly IEventBus _bus;
		private readonly IBackupSession _session;
		/// <summary>
		/// The account login, used as the account key in every cache table query.
		/// </summary>
		private readonly string _account;
		private readonly object _lock = new object();
		private readonly List<Cache.CacheRecord> _itemsToDelete = new List<Cache.CacheRecord>();
		private HashSet<ICacheFile> _bases = new HashSet<ICacheFile>();

		private ReuploadFileCache(IBackupSession session, IDatabase database, IFileRemover remover, ICacheFilter filter, ICacheFactory factory)
		{
			Guard.AgainstNull(session, "session");
			Guard.AgainstNull(database, "database");
			Guard.AgainstNull(remover, "remover");
			Guard.AgainstNull(filter, "filter");
			_session = session;
			_database = database;
			_remover = remover;
			_filter = filter;
			// The default factory is given this cache along with the session's network manager,
			// fingerprint calculator and account.
			_factory = factory ?? new CacheFactory(this, session.NetworkManager, session.FingerprintCalculator, session.Account);
			_bus = session.Bus;
			_account = session.Account.Login;
		}
	}
}
