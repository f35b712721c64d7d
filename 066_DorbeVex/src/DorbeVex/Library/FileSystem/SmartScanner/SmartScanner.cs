/*
 * Scans every fixed volume on a background thread and feeds the results into a set of
 * accumulators, reporting each finished accumulator through a callback. ScanStart either launches
 * a new thread running Scan or, if a scan is already running, queues the accumulators for a
 * rescan. Scan runs ScanVolume concurrently per volume, waits for all of them, reports the
 * accumulators, then drains the rescan queue until it stays empty. syncObj guards the rescan list
 * and the volume-to-method map shared between caller and worker threads, and events go through
 * InvokeDelegate.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using DorbeVex.Common;
using DorbeVex.Common.Extensions;
using Operations.Logger;
using DorbeVex.Library.Core;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;

namespace DorbeVex.Library.FileSystem.SmartScanner
{
	public class SmartScanner
	{
		public event EventHandler ScanStarted;
		public event EventHandler ScanComplete;

		private readonly ISynchronizeInvoke invoker;
		private readonly object syncObj = new object();

		private DorbeVex.Common.Extensions.Action<SmartScannerAccumulator> callback;
		private ScanSettings scanSettings;
		private Thread thread;
		/// <summary>
		/// Filled by ScanVolume with one entry per scanned volume; rescans reuse these methods, and
		/// a fresh ScanStart disposes them.
		/// </summary>
		private IDictionary<Volume, ScanMethod> volumesMethods = new Dictionary<Volume, ScanMethod>();
		private List<SmartScannerAccumulator> scanning;
		private List<SmartScannerAccumulator> rescanning;

		private ILog log; 

		public SmartScanner(ScanSettings scanSettings, ISynchronizeInvoke invoker)
		{
			Guard.AgainstNull(scanSettings, "scanSettings");
			this.scanSettings = scanSettings;
			this.invoker = invoker;
			log = LogManager.GetLog<SmartScanner>();
		}

		public bool IsScanning
		{
			// False once Scan returns, so the next ScanStart begins a fresh run instead of
			// queueing a rescan.
			get { return thread != null && thread.IsAlive; }
		}
		
		public ScanSettings ScanSettings
		{
			get { return scanSettings; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				scanSettings = value;
			}
		}

		/// <summary>
		/// The settings as the backup engines and the wizard keep them (with the scan results).
		/// </summary>
		public SmartScannerSettings SmartScannerSettings
		{
			get { return scanSettings as SmartScannerSettings; }
		}

		public void ScanStart(DorbeVex.Common.Extensions.Action<SmartScannerAccumulator> callback)
		{
			ScanStart(scanSettings.Accumulators(), callback);
		}

		public void ScanStart(SmartScannerAccumulator accumulator, DorbeVex.Common.Extensions.Action<SmartScannerAccumulator> callback)
		{
			ScanStart(new[] { accumulator }, callback);
		}

		public void ScanStart(IEnumerable<SmartScannerAccumulator> accumulators, DorbeVex.Common.Extensions.Action<SmartScannerAccumulator> callback)
		{
			// Assigned outside the lock, so it replaces the callback for the running scan as well.
			this.callback = callback;
			lock (syncObj)
			{
				if (IsScanning)
				{
					// During a running scan, an accumulator not already queued is cleared, queued
					// and attached to each known scan method; one already queued is only
					// re-enabled.
					foreach (var accumulator in accumulators)
					{
						accumulator.Enabled = true;
						if (!this.rescanning.Contains(accumulator))
						{
							accumulator.Clear();

							this.rescanning.Add(accumulator);
							foreach (var volume in this.volumesMethods.Values)
							{
								volume.Attach(accumulator);
							}
						}
					}
					return;
				}
				else
				{
					foreach (var accumulator in accumulators)
					{
						accumulator.Enabled = true;
						accumulator.Clear();
					}

					this.rescanning = new List<SmartScannerAccumulator>();
					this.scanning = new List<SmartScannerAccumulator>(accumulators);

					if (this.volumesMethods != null)
					{
						foreach (var scanMethod in this.volumesMethods.Values)
						{
							scanMethod.Dispose();
						}
					}
					// Methods from the previous run are disposed above before the map is replaced.
					this.volumesMethods = new Dictionary<Volume, ScanMethod>();

					this.thread = new Thread(Scan);
					this.thread.Start();
				}
			}

			InvokeDelegate(ScanStarted, this, EventArgs.Empty);
		}

		private void Scan()
		{
			Volume[] volumes = VolumeHelper.FixedVolumes();
			var waitHandles = new WaitHandle[volumes.Length];
			var actions = new DorbeVex.Common.Extensions.Action<Volume>[volumes.Length];
			var results = new IAsyncResult[volumes.Length];
			for (int i = 0; i < volumes.Length; i++)
			{
				actions[i] = new DorbeVex.Common.Extensions.Action<Volume>(ScanVolume);
				// Each volume is scanned on its own pool thread through the delegate's
				// BeginInvoke.
				results[i] = actions[i].BeginInvoke(volumes[i], null, null);
				waitHandles[i] = results[i].AsyncWaitHandle;
			}
			WaitHandle.WaitAll(waitHandles);
			for (int i = 0; i < volumes.Length; i++)
			{
				try
				{
					// EndInvoke rethrows what ScanVolume threw; logging each one lets the
					// remaining volumes still be collected and reported.
					actions[i].EndInvoke(results[i]);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			}

			foreach (var accumulator in this.scanning)
			{
				// Queued accumulators are reported after their rescan instead, so each gets one
				// callback per request; reported ones are detached from every scan method.
				if (!this.rescanning.Contains(accumulator))
				{
					InvokeDelegate(callback, accumulator);
					foreach (var scanMethod in this.volumesMethods.Values)
					{
						scanMethod.Detach(accumulator);
					}
				}
			}

			int _rescanningCount;

			lock (syncObj)
			{
				_rescanningCount = this.rescanning.Count;
			}

			// The list is swapped under the lock so ScanStart can queue more during a pass.
			// Example: A queued in pass one is rescanned; B queued meanwhile gets a second pass;
			// then the count is 0.
			while (_rescanningCount > 0)
			{
				SmartScannerAccumulator[] _rescanning;

				lock (syncObj)
				{	
					_rescanning = this.rescanning.ToArray();
					this.rescanning = new List<SmartScannerAccumulator>();
				}

				foreach (var accumulator in _rescanning)
				{
					accumulator.Clear();
				}

				foreach (var keyValue in this.volumesMethods)
				{
					Volume volume = keyValue.Key;
					ScanMethod scanMethod = keyValue.Value;
					// Rescans run volume by volume on this thread, reusing the methods chosen in
					// the first pass.
					scanMethod.Scan(scanSettings, volume, _rescanning);
				}

				foreach (var accumulator in _rescanning)
				{
					InvokeDelegate(callback, accumulator);
				}

				lock (syncObj)
				{
					_rescanningCount = this.rescanning.Count;
				}
			}

			InvokeDelegate(ScanComplete, this, EventArgs.Empty);
		}

		private void ScanVolume(Volume volume)
		{
			var scanMethod = volume.GetOptimumScanMethod(this.scanSettings);

			lock (syncObj)
			{
				// Locked because ScanVolume runs on several threads at once.
				this.volumesMethods.Add(volume, scanMethod);
			}

			try
			{
				scanMethod.Scan(this.scanSettings, volume, this.scanning.ToArray());
			}
			catch (SmartScannerException ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// Disables one accumulator; the whole scan stops only when no accumulator from the
		/// settings is still enabled.
		/// </summary>
		public void ScanStop(SmartScannerAccumulator accumulator)
		{
			accumulator.Enabled = false;

			var accumulators = scanSettings.Accumulators();
			foreach (var acc in accumulators)
			{
				if (acc.Enabled)
				{
					return;
				}
			}

			ScanStop();
		}

		public void ScanStop()
		{
			lock (syncObj)
			{
				if (IsScanning)
				{
					try
					{
						this.thread.Abort();
						foreach (var scannerForVolume in this.volumesMethods.Values)
						{
							scannerForVolume.Stop();
						}
					}
					catch (Exception ex)
					{
						log.Error(ex);
					}
					
					// Raised here because the aborted thread does not reach its own ScanComplete.
					InvokeDelegate(ScanComplete, this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// A null handler is ignored; when invoker reports another thread, Invoke runs the handler
		/// there synchronously, otherwise it runs on the calling thread.
		/// </summary>
		private void InvokeDelegate(Delegate handler, params object[] args)
		{
			Delegate del = handler;
			if (del != null)
			{
				if (invoker != null && invoker.InvokeRequired)
				{
					invoker.Invoke(del, args);
				}
				else
				{
					del.DynamicInvoke(args);
				}
			}
		}
	}
}
