/*
 * Reconciles this machine's recovery set with a given backup set and deletes recovery entries to
 * match. For refreshes recovery data for the account and finds the recovery system named after the
 * machine. It then builds two case-insensitive path maps: one of backup terminals whose timestamp
 * matches the Recovery table, and one of recovery terminals under each matched system. Purge
 * compares their keys, fully deleting recovery-only paths and trimming old versions of shared
 * ones. The helpers read recoverySystem and both maps, so they rely on For having set them first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Common.DB;
using DorbeVex.Common.DB.DB;
using DorbeVex.Common.Logging;
using Operations.Logger;
using DataUnit = DorbeVex.Client.Library.Core.DataUnit;
using CorePath = DorbeVex.Client.Library.Core.Path;
using Path = System.IO.Path;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.Tools {
	public class PurgeOldVersions {
		private readonly Account account;
		/// <summary>
		/// Set by For; FindInRecovery and the relative-path keys of recoveryTree both resolve
		/// against it.
		/// </summary>
		private DataUnit recoverySystem;
		/// <summary>
		/// Keys are terminal paths with leading separators trimmed, while recoveryTree keys come
		/// from RelativePathTo, so Purge only matches entries when both forms spell the same path.
		/// </summary>
		protected Dictionary<string, DataUnit> backupsetTree;
		protected Dictionary<string, DataUnit> recoveryTree;

		public PurgeOldVersions(Account account) {
			if (account == null) {
				throw new ArgumentNullException("account");
			}

			this.account = account;
		}

		private static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		public bool For(List<DataUnit> backupset) {
			if (backupset == null) {
				throw new ArgumentNullException("backupset");
			}

			if (backupset.Count == 0) {
				return false;
			}

			log.Info("Online backup refinement: PurgeOldVersions job started with {0} entries", backupset.Count);
			RefreshRecoveryFor(account);
			// Looked up only after the refresh; a null result returns false before either map is
			// rebuilt.
			recoverySystem = GetRecoverySystem(Environment.MachineName);
			if (recoverySystem == null) {
				log.Warn("Online backup refinement: Coudn't retrieve recovery system. CubicleName: {0}", Environment.MachineName);
				//NOTE: This may happen as refresh of recovery set is asynchronous
				return false;
			}

			// New maps on each call, so entries from an earlier run never reach this Purge.
			backupsetTree = new Dictionary<string, DataUnit>(StringComparer.OrdinalIgnoreCase);
			recoveryTree = new Dictionary<string, DataUnit>(StringComparer.OrdinalIgnoreCase);
			LoadRecoveryAndBackupsetTrees(backupset);
			Purge();
			log.Info("Online backup refinement: PurgeOldVersions job completed");
			return true;
		}

		protected virtual void LoadRecoveryAndBackupsetTrees(IEnumerable<DataUnit> backupset) {
			var missingFolders = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			var db = DB.Protect();

			using (var cn = db.GetNewConnection())
			using (var cmd = cn.CreateCommand()) {	//backupset command caching
				// Prepared once and reused for every terminal of every subtree, with only the path
				// parameter changing.
				cmd.CommandText = "SELECT `LastWriteTime` FROM `Recovery` WHERE `Path`=?";
				cmd.Prepare();
				cn.Open();

				string backupsetPath;
				DataUnit backupsetSystem;
				string filePath;
				DataUnit recoveryFolder;
				string pathToAddToTree;
				foreach (var subtree in backupset) {
					backupsetPath = subtree.WeakPath;

					backupsetSystem = FindInRecovery(backupsetPath);
					if (backupsetSystem == null) {
						log.Warn("Online backup refinement: Could not locate system in recovery set with system path {0}", backupsetPath);
						continue;
					}

					// Folders whose children were dropped as out of date are not re-added here, so
					// their contents stay out of any deletion.
					if (!missingFolders.ContainsKey(backupsetSystem.WeakPath)) {
						AddTerminalsToRecoveryTree(backupsetSystem);
					}

					foreach (var terminal in subtree.WalkOnTerminals()) {
						filePath = terminal.WeakPath;
						// A terminal whose time differs from the stored LastWriteTime is left out
						// of backupsetTree, and its folder's children leave recoveryTree, so that
						// folder is neither purged nor cleaned.
						if (terminal.TimeUTC != db.ExecuteScalar<DateTime>(cmd, filePath)) {
							recoveryFolder = FindInRecovery(Path.GetDirectoryName(filePath));
							if (recoveryFolder != null) {
								// A true result means some of these entries were already queued
								// for Purge, hence the warning.
								if (RemoveChildrenFromRecoveryTree(recoveryFolder)) {
									log.Warn("Online backup refinement: Database refinement might be needed for {0}.", filePath);
								}

								pathToAddToTree = recoveryFolder.WeakPath;
								if (!missingFolders.ContainsKey(pathToAddToTree)) {
									missingFolders.Add(pathToAddToTree, null);
								}
							}
							continue;
						}

						// Trimmed so the key matches the form produced by RelativePathTo in
						// recoveryTree.
						pathToAddToTree = filePath.TrimStart(CorePath.SeparatorChar);
						if (!backupsetTree.ContainsKey(pathToAddToTree)) {
							backupsetTree.Add(pathToAddToTree, terminal);
						}
					}
				}
			}
		}

		private void Purge() {
			var recoverySetPaths = recoveryTree.Keys;
			var backupsetPaths = backupsetTree.Keys;
			string[] pathsToRemoveUntracked, pathsToClean;

			// With recovery keys {a/x, a/y} and backup keys {a/x}, a/y is deleted outright here
			// and a/x only loses old versions below.
			pathsToRemoveUntracked = recoverySetPaths.Except(backupsetPaths, StringComparer.OrdinalIgnoreCase).ToArray();
			if (pathsToRemoveUntracked.Length > 0) {
				log.Info("Online backup refinement: Items to remove untracked items: {0}", pathsToRemoveUntracked.Length);
				Delete(pathsToRemoveUntracked.Select(p => recoveryTree[p]).ToArray(), false);
			}

			pathsToClean = recoverySetPaths.Intersect(backupsetPaths, StringComparer.OrdinalIgnoreCase).ToArray();
			if (pathsToClean.Length > 0) {
				log.Info("Online backup refinement: Items to clean old versions: {0}", pathsToClean.Length);
				Delete(pathsToClean.Select(p => recoveryTree[p]).ToArray(), true);
			}
		}

		protected virtual void Delete(DataUnit[] units, bool oldVersionsOnly) {
			new DeleteProcessor(units).Delete(oldVersionsOnly);
		}

		private DataUnit FindInRecovery(string path) {
			// Prefixes the system name so the lookup resolves from the recovery system itself,
			// e.g. "HOST/dir" for path "dir".
			return recoverySystem.FindRelativelyToMe(string.Format("{0}/{1}", recoverySystem.Name, path));
		}

		private bool RemoveChildrenFromRecoveryTree(DataUnit folder) {
			bool result = false;
			string pathToRemove;

			foreach (var child in folder.Children(false)) {
				pathToRemove = child.RelativePathTo(recoverySystem);

				//NOTE: We are removing recovery folders from memory recovery set only, not from database recovery. This avoids deleting actual files, yet we don't need manual refinement any more. 
				if (recoveryTree.ContainsKey(pathToRemove)) {
					recoveryTree.Remove(pathToRemove);
					result = true;
				}
			}

			return result;
		}

		private void AddTerminalsToRecoveryTree(DataUnit unit) {
			string pathToAdd;

			foreach (var child in unit.WalkOnTerminals()) {
				pathToAdd = child.RelativePathTo(recoverySystem);
				if (!recoveryTree.ContainsKey(pathToAdd)) {
					recoveryTree.Add(pathToAdd, child);
				}
			}
		}

		protected virtual DataUnit GetRecoverySystem(string machineName) {
			// Takes the first system whose Name equals the machine name exactly, with
			// case-sensitive comparison, or null.
			return new RecoveryStore(null).Systems().FirstOrDefault(ds => ds.Name == machineName);
		}

		protected virtual void RefreshRecoveryFor(Account acc) {
			// Waits at most ten seconds, so the refreshed systems may not be available yet when
			// GetRecoverySystem runs.
			RecoveryService.Refresh(acc, TimeSpan.FromSeconds(10), false);
		}
	}
}
