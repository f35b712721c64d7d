/*
 * Walks a set of reparse points and their targets and yields the files to back up in batches, each
 * entry wrapped as a LinkedFile whose second path lies under the resolved target. Work runs in
 * rounds: each round drains a queue, resolves every entry's root target, opens a network
 * connection when one applies, and then either enumerates a container through FileEnumerator or
 * collects a single linked entry. Reparse points found inside containers are queued for the next
 * round. Targets from finished rounds are remembered, so a target seen before is skipped and
 * cycles between links end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Backup;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
using VALSAFEN.Client.Core.Engines.Tools;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core.Enumerators
{
	public class ReparsePointEnumerator : Logged, VALSAFEN.Client.Core.Engines.Backup.Enumerators.IFileEnumerator
	{
		/// <summary>
		/// Seed entries for the first round; the constructor rejects null, while filter,
		/// networkManager and eventBus may be null.
		/// </summary>
		private readonly List<DataUnit> reparsePoints;
		private readonly VALSAFEN.Client.Core.Engines.Domain.IBackupsetFilter filter;
		private readonly VALSAFEN.Client.Core.Engines.Backup.INetworkManager networkManager;
		private readonly IEventBus eventBus;

		public ReparsePointEnumerator(List<DataUnit> reparsePoints, VALSAFEN.Client.Core.Engines.Domain.IBackupsetFilter filter, VALSAFEN.Client.Core.Engines.Backup.INetworkManager networkManager, IEventBus eventBus)
		{
			Guard.AgainstNull(reparsePoints, "reparsePoints");

			this.reparsePoints = reparsePoints;
			this.filter = filter;
			this.networkManager = networkManager;
			this.eventBus = eventBus;
		}

		/// <summary>
		/// A path is on the network when the network manager knows a connection for it, or when it
		/// is a UNC path; such paths are not read through a snapshot.
		/// </summary>
		public bool IsNetworkPath(string path, out VALSAFEN.Client.Core.Engines.Domain.INetworkConnection netConnection)
		{
			// With no network manager, only the UNC check decides.
			netConnection = networkManager?.GetNetConnection(path);
			return netConnection != null || path.IsUnc();
		}

		public IEnumerable<IReadOnlyCollection<DataUnit>> NextFiles(int batchCountThreshold, long largeFileThreshold, int largeFilesPerBatchThreshold, VssSnapshot vss, VALSAFEN.Client.Core.Engines.IFileErrorHandler errorHandler)
		{
			// Empty input yields no batches at all.
			if (reparsePoints.Count == 0)
				yield break;

			// Targets handled in earlier rounds, used to skip repeats and stop link cycles.
			var reparsePointPaths = new HashSet<string>();
			var reparsePointsToProcess = new Queue<DataUnit>(reparsePoints);

			// Each pass of this loop is one round; the inner loop drains the current queue, and
			// the next round gets the points found meanwhile.
			while (reparsePointsToProcess.Count > 0)
			{
				var foundReparsePoints = new List<DataUnit>();
				var newReparsePoints = new HashSet<string>();
				var newReparsePointsToProcess = new Queue<DataUnit>();

				while (reparsePointsToProcess.Count > 0)
				{
					var reparsePointContainer = reparsePointsToProcess.Dequeue();

					var containerPath = reparsePointContainer.Path();
					string reparsePointTarget = null;
					try
					{
						// NotAReparsePointException falls back to the path itself, while any other
						// error leaves the target null, so the entry is skipped below.
						reparsePointTarget = ReparsePointsUtils.GetReparsePointRootTarget(containerPath);
					}
					catch (NotAReparsePointException nex)
					{
						// Although this exception is handled, we want to point out that this
						// should not happen since reparse point paths are passed as inputs
						reparsePointTarget = containerPath;
						Log.Debug(nex, "ReparsePoint enumerator exception when trying to resolve a reparse point from a path: " + containerPath + ", but this exception was handled.");
					}
					catch (Exception ex)
					{
						Log.Error(ex, "ReparsePoint enumerator exception when trying to resolve a reparse point from a path.");						
					}

					if ((string.IsNullOrEmpty(reparsePointTarget)) || (reparsePointPaths.Contains(reparsePointTarget)))
						continue;

					newReparsePoints.Add(reparsePointTarget);

					// Connection failures are only logged; the entry is still enumerated.
					if (networkManager != null)
					{
						try
						{
							var networkConnection = networkManager.GetNetConnection(reparsePointTarget);
							// A UNC target with no known connection gets a new guest connection
							// before opening.
							if ((networkConnection == null) && reparsePointTarget.IsUnc())
								networkConnection = networkManager.NewGuestNetConnection(reparsePointTarget);

							if (networkConnection != null)
								networkManager.OpenNetConnection(networkConnection);
						}
						catch (Exception ex)
						{
							Log.Error(ex, "ReparsePoints network related exception during NextFilesOptimized");
						}
					}

					if (reparsePointContainer.IsContainer)
					{
						// Flush out NextFiles need before processing next container
						if (foundReparsePoints.Count > 0)
						{
							// The list is copied because it is cleared right after the consumer
							// resumes.
							yield return foundReparsePoints.ToList();
							foundReparsePoints.Clear();
						}

						IReadOnlyCollection<DataUnit> dataUnits = null;
						// Runs a FileEnumerator on this one container; the reparse points it meets
						// are queued for the next round below.
						var fileEnumerator = new FileEnumerator(new List<DataUnit> { reparsePointContainer }, filter, eventBus);
						foreach (var reparsePointFiles in fileEnumerator.NextFiles(batchCountThreshold, largeFileThreshold, largeFilesPerBatchThreshold, vss, errorHandler))
						{
							dataUnits = reparsePointFiles
								.Select(c =>
								{
									// Rebases the file onto the target: with container C:\Link,
									// file C:\Link\sub\a.txt and target D:\Data, this gives
									// sub\a.txt and then D:\Data\sub\a.txt.
									var filePath = c.Path().Substring(containerPath.Length).TrimStart(System.IO.Path.DirectorySeparatorChar);
									return new LinkedFile(c, Path.Combine(reparsePointTarget, filePath));
								})
								.ToArray();

							yield return dataUnits;
						}

						foreach (var reparsePoint in fileEnumerator.ReparsePoints)
							newReparsePointsToProcess.Enqueue(reparsePoint);
					}
					else
					{
						// Here containerPath is this entry's own path, so the remainder is empty
						// and the linked path is the target itself.
						var subFilePath = reparsePointContainer.Path().Substring(containerPath.Length).TrimStart(System.IO.Path.DirectorySeparatorChar);
						var linkedFile = new LinkedFile(reparsePointContainer, Path.Combine(reparsePointTarget, subFilePath));
						foundReparsePoints.Add(linkedFile);
					}
				}

				if (foundReparsePoints.Count > 0)
					yield return foundReparsePoints;

				// Add found reparse points to queue
				foreach (var reparsePoint in newReparsePointsToProcess)
					reparsePointsToProcess.Enqueue(reparsePoint);

				// Done processing, update reparse point path tracking to avoid infinite loop
				reparsePointPaths.UnionWith(newReparsePoints);				
			}

		}


	}
}
