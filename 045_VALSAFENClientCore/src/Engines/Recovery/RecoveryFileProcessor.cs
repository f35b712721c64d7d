/*
 * Restores one file by stepping through its versions and running a RecoveryFileVersionProcessor
 * for each version to restore. In recover-all mode it starts at the first listed version and
 * continues down the list. Otherwise it restores only the current version, and warns if the
 * version actually restored differs from the selected one. A failed or malformed version moves on
 * to the next version where possible, and a server change resets the cache and retries.
 * Cancellation ends the work; any other error is reported as a file error and rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Contracts.BackupServer.RDSS;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.Helpers;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryFileProcessor : Logged
	{
		public IRecoveryContext Context => RecoveryProcessor.RecoverySession.RecoveryContext;
		public CancellationToken Cancellation => RecoveryProcessor.RecoverySession.Cancellation;
		public DataUnit DataUnit { get; }
		public IRecoveryWebFileBatchProcessor RecoveryProcessor { get; }
		public RecoveryWebDataCache Cache { get; }
		protected string FileName => DataUnit.Name;

		public RecoveryFileProcessor(DataUnit dataUnit, IRecoveryWebFileBatchProcessor recoveryProcessor, RecoveryWebDataCache cache)
		{
			RecoveryProcessor = Guard.AgainstNull(recoveryProcessor, nameof(RecoveryProcessor));
			DataUnit = Guard.AgainstNull(dataUnit, nameof(dataUnit));
			Cache = Guard.AgainstNull(cache, nameof(cache));
		}

		public void Recover()
		{
			//when called from the application Operation is not null
			//otherwise we try operation logger, which is  application level one
			var log = Operation.Current ?? Log;

			var recoverAll = Context.RecoverAllVersion;
			var versions = DataUnit.Versions();
			int versionIter = 0;
			// versionIter becomes the position of the starting version in the list. Index 0 marks
			// the latest version for the version processor.
			DataUnitVersion version = recoverAll ? versions.First() : DataUnit.CurrentVersion;
			{
				foreach (var ver in versions)
				{
					if (ver.FileIDAndDeltaID == version.FileIDAndDeltaID)
						break;
					versionIter++;
				}
			}
			var originalVersion = version;
			try
			{
				Cancellation.ThrowIfCancellationRequested();

				while (true)
				{
					// Data is fetched on each pass, so after Cache.Reset the same version is
					// fetched again.
					var recoveryData = Cache.Get(version.FileIDAndDeltaID);
					Cancellation.ThrowIfCancellationRequested();

					try
					{
						var versionStr = version.ToString();
						if (Context.RecoverAllVersion)
						{
							// In recover-all mode, each version is added to the dynamic totals
							// under a key that includes the version text.
							RecoveryProcessor.UpdateDynamicTotalInfo(RecoveryToolsExt.CreateMapKey(recoveryData) + versionStr, version.Size);
						}

						var currentVersion = versionIter == 0;
						GetFileVersionProcessor(version, currentVersion, recoveryData).Recover();
						// A stop request ends the loop after the current version.
						if (RecoveryProcessor.IsStop()) break;

						if (recoverAll)
						{
							if (versionIter >= versions.Length - 1)
								break;

							version = versions[++versionIter];
						}
						else
						{
							if (originalVersion.FileIDAndDeltaID != version.FileIDAndDeltaID)
								RecoveryProcessor.OnWarning(string.Format(Resources.RecoveryProcessor_RecoverBatch_Could_not_recover_selected_version__Recovered_older_version_instead____0___,
										recoveryData.FileName + ", " + versionStr), recoveryData.VSystemName, recoveryData.FileName);

							break;
						}
					}
					catch (Exception e)
					{
						Cancellation.ThrowIfCancellationRequested();

						// In recover-all mode, a failed version is reported and work moves on to
						// the next version; if it is the oldest, the error is rethrown.
						if (e is FileRecoveryFailedException)
						{
							// A failed version is skipped only in recover-all mode and never on
							// the last one; otherwise the error reaches the outer handler.
							if (!recoverAll || versionIter >= versions.Length - 1)
								throw;
							RecoveryProcessor.OnFileError(e, recoveryData?.VSystemName, DataUnit.Path(), version.Size);
							version = versions[++versionIter];
						}
						else if (e?.GetBaseException() is RecoveryServerChangedException)
						{
							// The version is left unchanged, so the next pass retries it with
							// fresh data.
							Cache.Reset();
						}
						else if (e is FileVersionIsMalformedException)
						{
							log.Error(e);

							// In either mode a malformed version falls back to the next one, for
							// example from index 0 to 1, until the last is reached.
							if (versionIter < versions.Length - 1)
							{
								RecoveryProcessor.OnFileError(e, recoveryData?.VSystemName, DataUnit.Path(), version.Size);
								version = versions[++versionIter];
							}
							else
								throw;
						}
						else
							throw;
					}
				}
			}
			catch (Exception e)
			{
				log.Error(e, DataUnit.Path());

				// Cancellation is logged and rethrown without a file error report.
				if (e is OperationCanceledException)
					throw;

				// Reports the error under the path of DataUnit.RootRoot() as the system name, with
				// the file's full size.
				RecoveryProcessor.OnFileError(e, DataUnit.RootRoot()?.Path(), DataUnit.Path(), DataUnit.Size);
				throw;
			}
		}

		protected virtual RecoveryFileVersionProcessor GetFileVersionProcessor(DataUnitVersion version, bool isLatestVersion, VALSAFEN.Contracts.BackupServer.RDSS.Recovery recoveryData)
			=> new RecoveryFileVersionProcessor(version, FileName, isLatestVersion, recoveryData, RecoveryProcessor);
	}
}
