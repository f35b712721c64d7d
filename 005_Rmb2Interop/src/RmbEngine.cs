/*
 * Wraps a native imaging library behind one managed object: settings are read from native calls
 * into managed parameter objects and written back through their native copies. Native result codes
 * go through CheckResult, which traces and throws RmbException on anything but success. Most
 * parameter groups are fetched lazily and cached per instance, while InitParams is read on
 * construction and again after loading XML init settings. ImageCreationExecute hands the native
 * runner a set of progress callbacks, which update volatile fields and raise PropertyChanged on
 * the UI dispatcher. GetRemovableDrives separately probes physical disks through Win32 device I/O
 * to list removable targets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Rmb2.Interop.ErrorManager;
using Rmb2.Interop.InternalTypes;
using Rmb2.Interop.InternalTypes.NativeEnums;
using Rmb2.Interop.PublicTypes;
using Rmb2.Interop.PublicTypes.NativeEnums;
using InteropEnums = Rmb2.Interop.PublicTypes.InteropEnums;

namespace Rmb2.Interop
{
	/// <summary>
	/// Raises PropertyChanged for CurrentProgress, ProgressMessage and ProgressFilesNumber only;
	/// the parameter properties never notify.
	/// </summary>
	public class RmbEngine : INotifyPropertyChanged
	{
		/// <summary>
		/// Frames whose method name contains either entry are dropped from traced stacks, so a
		/// logged trace starts at the code that called CheckResult rather than at the helpers
		/// themselves.
		/// </summary>
		static readonly List<String> MethodsToSkipInStack = new List<string> { "GetStackTraceString", "CheckResult" };
		private const String CurrentProgressPropertyName = "CurrentProgress";
		private const String ProgressMessagePropertyName = "ProgressMessage";
		private const String ProgressFilesNumberPropertyName = "ProgressFilesNumber";
		/// <summary>
		/// Shared by all instances and created on the first read of TraceSource.
		/// </summary>
		private static TraceSource traceSource;
		/// <summary>
		/// Dispatcher on which PropertyChanged handlers are run; fixed at construction.
		/// </summary>
		private readonly Dispatcher uiDispatcher;
		/// <summary>
		/// Built once in the constructor; a native copy of it is passed to each
		/// ImageCreationExecute run.
		/// </summary>
		private readonly WimProcessCallbacks executionCallbacks;
		private LauncherMenuParameters launcherMenuParams;
		/// <summary>
		/// The three progress fields are volatile so that a read from any thread sees the latest
		/// value a callback wrote.
		/// </summary>
		private volatile Int32 progressFilesNumber;
		private volatile String progressMessage;
		private volatile Int32 currentProgress;
		private CustomImagePath customImagePath;
		private NetworkAdapterParameters networkAdapterParams;
		private NetworkShareMountParameters networkShareMountParams;
		private McServerDrivenModeParameters mcServerDrivenModeParams;
		private McClientDrivenModeParameters mcClientDrivenModeParams;
		private WinPeInjectDriverParameters winpeInjectDriverParams;
		private AddFileList addFileListParams;

		/// <summary>
		/// Uses the WPF application's dispatcher when an Application exists, otherwise the
		/// dispatcher of the constructing thread, so handlers run on that thread.
		/// </summary>
		public RmbEngine() : this(Application.Current == null ? Dispatcher.CurrentDispatcher : Application.Current.Dispatcher)
		{
		}

		public RmbEngine(Dispatcher uiDispatcher)
		{
			this.uiDispatcher = uiDispatcher;
			// Native init parameters are read immediately, so construction throws RmbException if
			// that native call fails.
			InitParams = GetRmbInitParameters();
			// Each callback only stores its value into a notifying property.
			executionCallbacks = new WimProcessCallbacks
										{
											CurrentProgressCallback = Rmb2WinCallbackProgress,
											BeginOperationCallback = Rmb2WinCallbackBegin,
											ProgressMessageCallback = Rmb2WinCallbackMessage,
										};
		}

		public static TraceSource TraceSource
		{
			// Created lazily with SourceLevels.All, so every trace event reaches its listeners;
			// the source name is this class's full type name.
			get { return traceSource ?? (traceSource = new TraceSource(typeof(RmbEngine).FullName, SourceLevels.All)); }
		}

		#region InitParametersMethods

		public void LoadXmlInitSettings(String path)
		{
			// The native load runs first and InitParams is rebuilt only after CheckResult passes,
			// so on failure the previous managed copy stays in place.
			var res = NativeMethods.LoadXMLInitSettings(path);
			CheckResult(string.Format("File: {0}", path), res);
			InitParams = GetRmbInitParameters();
		}

		public void SaveXmlInitSettings(String path)
		{
			// InitParams.Save runs before the native save; the path is passed to CheckResult only
			// for the error report.
			InitParams.Save();
			CheckResult(NativeMethods.SaveXMLInitSettings(path), path);
		}

		#endregion InitParametersMethods

		#region CustomizationParameters

		public void LoadXmlCustomizationSettings()
		{
			// Both name and path must be non-empty. The native load takes no arguments, so here
			// they are only combined for the error message, e.g. path C:\cfg and name a.xml give
			// C:\cfg\a.xml.
			if (String.IsNullOrEmpty(InitParams.SavedCustomConfigurationName) || String.IsNullOrEmpty(InitParams.SavedCustomConfigurationPath))
			{
				throw new RmbException("Empty path or name of custom-settings file in InitParameters.");
			}
			CheckResult(Path.Combine(InitParams.SavedCustomConfigurationPath, InitParams.SavedCustomConfigurationName), NativeMethods.LoadXMLCustomizationSettings(), InitParams);
		}

		public void SaveXmlCustomizationSettings()
		{
			CheckResult(NativeMethods.SaveXMLCustomizationSettings());
		}

		public void CloseXmlCustomizationSettings()
		{
			CheckResult(NativeMethods.CloseXMLCustomizationSettings());
		}

		#endregion CustomizationParameters

		#region Properties

		#region Public properties

		/// <summary>
		/// Replaced wholesale on construction and after LoadXmlInitSettings; code holding the old
		/// object keeps a stale copy.
		/// </summary>
		public RmbInitParameters InitParams { get; private set; }

		/// <summary>
		/// Like the other parameter properties, fetched from native on first read and then cached
		/// for the life of this engine; later native changes are not seen through it.
		/// </summary>
		public LauncherMenuParameters LauncherMenuParams
		{
			get { return (launcherMenuParams ?? (launcherMenuParams = GetLauncherMenuParameters())); }
		}

		/// <summary>
		/// The only cache refresh offered; the other parameter groups stay as first read.
		/// </summary>
		public void ReloadNetworkParams()
		{
			networkAdapterParams = GetNetworkAdapterParameters();
		}

		public NetworkAdapterParameters NetworkAdapterParams
		{
			get { return (networkAdapterParams ?? (networkAdapterParams = GetNetworkAdapterParameters())); }
		}

		public NetworkShareMountParameters NetworkShareMountParams
		{
			get { return (networkShareMountParams ?? (networkShareMountParams = GetNetworkShareMountParameters())); }
		}

		public McServerDrivenModeParameters McServerDrivenModeParams
		{
			get { return (mcServerDrivenModeParams ?? (mcServerDrivenModeParams = GetMcServerDrivenModeParameters())); }
		}

		public McClientDrivenModeParameters McClientDrivenModeParams
		{
			get { return (mcClientDrivenModeParams ?? (mcClientDrivenModeParams = GetMcClientDrivenModeParameters())); }
		}

		public WinPeInjectDriverParameters WinPeInjectDriverParams
		{
			get { return (winpeInjectDriverParams ?? (winpeInjectDriverParams = GetWinPEinjectDriverParameters())); }
		}

		public CustomImagePath CustomImagePathParams
		{
			get { return (customImagePath ?? (customImagePath = GetCustomImagePath())); }
		}

		public AddFileList AddFileListParams
		{
			get { return (addFileListParams ?? (addFileListParams = GetAddFileList())); }
		}

		#endregion Public properties

		#endregion Properties

		#region Execution func

		/// <summary>
		/// Each setter raises PropertyChanged even when the value is unchanged.
		/// </summary>
		public int CurrentProgress
		{
			get { return currentProgress; }
			set
			{
				currentProgress = value;
				OnPropertyChanged(CurrentProgressPropertyName);
			}
		}

		public string ProgressMessage
		{
			get { return progressMessage; }
			set
			{
				progressMessage = value;
				OnPropertyChanged(ProgressMessagePropertyName);
			}
		}

		public int ProgressFilesNumber
		{
			get { return progressFilesNumber; }
			set
			{
				progressFilesNumber = value;
				OnPropertyChanged(ProgressFilesNumberPropertyName);
			}
		}

		/// <summary>
		/// Blocks until RMBExecute returns; progress arrives through the callbacks during the call,
		/// and a failing result code throws after it returns.
		/// </summary>
		public void ImageCreationExecute()
		{
			// A null or empty LogFile leaves the native log name untouched.
			if (!string.IsNullOrEmpty(InitParams.LogFile))
			{
				SetLogFileName(InitParams.LogFile);
			}

			if (executionCallbacks.BeginOperationCallback == null || executionCallbacks.ProgressMessageCallback == null ||
				executionCallbacks.CurrentProgressCallback == null)
			{
				throw new RmbException("Callback method is null");
			}
			// A native copy of the callbacks is passed by reference rather than the managed object
			// itself.
			var callbacks = executionCallbacks.GetNativeCopy();
			var res = NativeMethods.RMBExecute(ref callbacks);
			CheckResult(res);
		}

		public void ImageCreationCancel()
		{
			// Only signals cancellation; whether it took effect is read through
			// ImageCreationCancelled.
			NativeMethods.RMBCancel();
		}

		public bool ImageCreationCancelled()
		{
			return NativeMethods.RMBCanceled();
		}

		public void SetLogFileName(string name)
		{
			var ret = NativeMethods.SetLogFileName(name);
			CheckResult(ret, name);
		}

		#endregion Execution func

		#region GetSetters

		public InteropEnums.Platform GetPlatform()
		{
			// Seeded with UNDEFINED before the native call fills it; mapping to the public enum
			// happens only after CheckResult passes.
			Rmb2Platform rmbplatform = Rmb2Platform.RMB2_PLATFORM_UNDEFINED;
			Rmb2ResultCode ret = NativeMethods.GetCurrentPlatform(ref rmbplatform);
			CheckResult(ret);
			InteropEnums.Platform platform = InteropHelper.NativeToManagedPlatforms(rmbplatform);
			return platform;
		}

		public IEnumerable<string> GetConfigurationsNameList()
		{
			// Length is counted in chars and passed by reference, so the native call can report
			// the size it needs, e.g. 3000, and the single retry allocates exactly that. A second
			// BUFFER_TOO_SMALL is not retried and throws in CheckResult.
			uint len = 1024;
			var configurationBuffer = new char[len];
			var res = NativeMethods.GetConfigurationsNameList(configurationBuffer, ref len);
			if (res == Rmb2ResultCode.RMB2_BUFFER_TOO_SMALL)
			{
				configurationBuffer = new char[len];
				res = NativeMethods.GetConfigurationsNameList(configurationBuffer, ref len);
			}
			CheckResult(res);
			// The filled buffer is split into separate names by InteropHelper.
			var result = InteropHelper.SplitArrayToList(configurationBuffer);
			return result;
		}

		public CustomImageInfo GetCustomImageInfo()
		{
			CUSTOM_IMAGE_INFO_NativeCompatible info = new CUSTOM_IMAGE_INFO_NativeCompatible();
			Rmb2ResultCode res = NativeMethods.GetCustomImageInfo(ref info);
			// The path shown in an error comes from whatever the native call left in info.
			CheckResult(string.Format("Image path: {0}", info.Custom_image_path_struct.Custom_image_path), res);
			return new CustomImageInfo(info);
		}

		/// <summary>
		/// Returns the native answer directly; no result code is checked here.
		/// </summary>
		public Boolean CheckWaikAdk(string path)
		{
			return NativeMethods.CheckWaikAdk(path);
		}

		public IEnumerable<RemovableDriveInformation> GetRemovableDrives()
		{
			// Probes PhysicalDrive0 through PhysicalDrive254, since i stays below 0xFF = 255;
			// numbers that cannot be opened are skipped, so gaps in numbering are allowed.
			const uint maxdrivenum = 0XFF;
			var drivecollection = new List<RemovableDriveInformation>();
			for (uint i = 0; i < maxdrivenum; i++)
			{
				// Opened for read while sharing read and write, so a drive already opened
				// elsewhere can still be queried.
				IntPtr handle = Win32Methods.CreateFileW(@"\\.\PhysicalDrive" + i, FileAccess.Read, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
				if (Win32Constans.INVALID_HANDLE_VALUE == handle)
				{
					continue;
				}

				#region Get media type

				// Geometry supplies MediaType, which together with the bus type decides
				// removability below.
				IntPtr geo = IntPtr.Zero;
				DISK_GEOMETRY diskgeo;
				try
				{
					Int32 outSize = Marshal.SizeOf(typeof(DISK_GEOMETRY));
					geo = Marshal.AllocHGlobal(outSize);
					uint ret;
					if (!Win32Methods.DeviceIoControl(handle, Win32Constans.IOCTL_DISK_GET_DRIVE_GEOMETRY, IntPtr.Zero, 0, geo, (uint) outSize, out ret, IntPtr.Zero))
					{
						// Each failing IOCTL closes the handle before continue; the finally still
						// frees the buffer for that step.
						Win32Methods.CloseHandle(handle);
						continue;
					}
					diskgeo = (DISK_GEOMETRY) Marshal.PtrToStructure(geo, typeof(DISK_GEOMETRY));
				}
				finally
				{
					Marshal.FreeHGlobal(geo);
				}

				#endregion

				#region Get partition info

				// PartitionLength from this query becomes the drive's reported Size and the size
				// shown in its description.
				IntPtr pdrive = IntPtr.Zero;
				PARTITION_INFORMATION partitionInformation;
				try
				{
					Int32 outSize = Marshal.SizeOf(typeof(PARTITION_INFORMATION));
					pdrive = Marshal.AllocHGlobal(outSize);
					uint ret;
					if (!Win32Methods.DeviceIoControl(handle, Win32Constans.IOCTL_DISK_GET_PARTITION_INFO, IntPtr.Zero, 0, pdrive, (uint) outSize, out ret, IntPtr.Zero))
					{
						Win32Methods.CloseHandle(handle);
						continue;
					}
					partitionInformation = (PARTITION_INFORMATION) Marshal.PtrToStructure(pdrive, typeof(PARTITION_INFORMATION));
				}
				finally
				{
					Marshal.FreeHGlobal(pdrive);
				}

				#endregion

				IntPtr query = IntPtr.Zero;
				IntPtr outBuffer = IntPtr.Zero;
				IntPtr ptr = IntPtr.Zero;
				try
				{
					// Standard device-property query done in two passes: first only the header to
					// learn the descriptor's full Size, then again with a buffer of that size.
					STORAGE_PROPERTY_QUERY pQuery = new STORAGE_PROPERTY_QUERY
															{
																PropertyId = STORAGE_PROPERTY_ID.StorageDeviceProperty,
																QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery,
															};
					query = Marshal.AllocHGlobal(Marshal.SizeOf(pQuery));
					Marshal.StructureToPtr(pQuery, query, false);
					Int32 outBufferSize = Marshal.SizeOf(typeof(STORAGE_DESCRIPTOR_HEADER));
					outBuffer = Marshal.AllocHGlobal(outBufferSize);
					uint tmp;
					if (!Win32Methods.DeviceIoControl(handle, Win32Constans.IOCTL_STORAGE_QUERY_PROPERTY, query, (uint) Marshal.SizeOf(pQuery), outBuffer, (uint) outBufferSize,
													   out tmp, IntPtr.Zero))
					{
						Win32Methods.CloseHandle(handle);
						continue;
					}
					//Check result
					STORAGE_DESCRIPTOR_HEADER sdh = (STORAGE_DESCRIPTOR_HEADER) Marshal.PtrToStructure(outBuffer, typeof(STORAGE_DESCRIPTOR_HEADER));
					UInt32 outputSize = sdh.Size;
					// A zero-filled array is copied into the unmanaged block so it starts zeroed
					// before the driver writes into it.
					Byte[] buff = new byte[outputSize];
					Array.Clear(buff, 0, (Int32) outputSize);
					ptr = Marshal.AllocHGlobal((int) outputSize);
					Marshal.Copy(buff, 0, ptr, (int) outputSize);
					if (!Win32Methods.DeviceIoControl(handle, Win32Constans.IOCTL_STORAGE_QUERY_PROPERTY, query, (uint) Marshal.SizeOf(pQuery), (IntPtr) ptr, outputSize,
													   out tmp, IntPtr.Zero))
					{
						Win32Methods.CloseHandle(handle);
						continue;
					}
					var deviceDescriptor = (STORAGE_DEVICE_DESCRIPTOR) Marshal.PtrToStructure(ptr, typeof(STORAGE_DEVICE_DESCRIPTOR));
					// Only drives whose bus type and media type pass IsRemovableMedia are listed;
					// the rest are dropped after querying.
					if (deviceDescriptor.BusType.IsRemovableMedia(diskgeo.MediaType))
					{
						string manufacturerstr = string.Empty;
						string modelstr = string.Empty;
						// An offset of 0 is treated as no string; otherwise the ANSI string starts
						// that many bytes into the descriptor, and surrounding spaces are trimmed.
						// The model string below follows the same rule.
						if (deviceDescriptor.VendorIdOffset != 0)
						{
							manufacturerstr = Marshal.PtrToStringAnsi(IntPtr.Add(ptr, (Int32) deviceDescriptor.VendorIdOffset));
							if (!string.IsNullOrEmpty(manufacturerstr))
							{
								manufacturerstr = manufacturerstr.Trim();
							}
						}
						if (deviceDescriptor.ProductIdOffset != 0)
						{
							modelstr = Marshal.PtrToStringAnsi(IntPtr.Add(ptr, (Int32) deviceDescriptor.ProductIdOffset));
							if (!string.IsNullOrEmpty(modelstr))
							{
								modelstr = modelstr.Trim();
							}
						}
						string uiName;
						// With neither vendor nor model the description is bus, disk number and
						// size, e.g. for disk 2 "<bus> 2 (<size>)"; otherwise vendor and model
						// follow a comma after the disk number.
						if (string.IsNullOrEmpty(modelstr) && string.IsNullOrEmpty(manufacturerstr))
						{
							uiName = string.Format("{0} {1} ({2})", deviceDescriptor.BusType.BusTypeToString(), i, partitionInformation.PartitionLength.GetFormattedSize(false, false));
						}
						else
						{
							uiName = string.Format("{0} {1}, {2} {3} ({4})", deviceDescriptor.BusType.BusTypeToString(), i, manufacturerstr, modelstr,
													partitionInformation.PartitionLength.GetFormattedSize(false, false));
						}
						// FirstVolumeSize stays 0 unless GetVolumesByDiskNumber returns 0 and
						// reports at least one volume, in which case the first listed volume's
						// length is used.
						long firstVolumeSize = 0;
						List<InteropHelper.VolumeInfo> devicevolumes;
						if (InteropHelper.GetVolumesByDiskNumber(i, out devicevolumes) == 0)
						{
							if (devicevolumes.Any())
							{
								firstVolumeSize = devicevolumes.ElementAt(0).VolumeLength;
							}
						}
						// RmbTarget is the disk number as an invariant-culture string, e.g. "2".
						drivecollection.Add(new RemovableDriveInformation
																	{
																		Description = uiName,
																		Product = modelstr,
																		Vendor = manufacturerstr,
																		RmbTarget = i.ToString(CultureInfo.InvariantCulture),
																		Size = partitionInformation.PartitionLength,
																		FirstVolumeSize = firstVolumeSize,
																	});
					}
				}
				finally
				{
					// Freeing all three pointers is harmless when an earlier step left some as
					// IntPtr.Zero, since FreeHGlobal does nothing for a zero pointer.
					Marshal.FreeHGlobal(query);
					Marshal.FreeHGlobal(outBuffer);
					Marshal.FreeHGlobal(ptr);
				}
				// Reached when all three queries succeeded, whether or not the drive was added;
				// each failure branch closed the handle itself before continue.
				Win32Methods.CloseHandle(handle);
			}
			return drivecollection;
		}

		#endregion GetSetters

		#region Private methods

		private void Rmb2WinCallbackMessage(String message)
		{
			ProgressMessage = message;
		}

		private void Rmb2WinCallbackBegin(UInt32 filecount)
		{
			// Cast to Int32; a count above Int32.MaxValue does not fit.
			ProgressFilesNumber = (Int32) filecount;
		}

		private void Rmb2WinCallbackProgress(UInt32 currentprogressvalue)
		{
			CurrentProgress = (Int32) currentprogressvalue;
		}

		#endregion Private methods

		#region Event

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copying the delegate first means a handler removed on another thread cannot turn the
		/// invocation into a null call.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				// Only propertyName is captured; the handler reads the property's current value
				// when it runs, which for a queued call may be newer than the value that triggered
				// it.
				UiSafeInvokeAction(() => handler(this, new PropertyChangedEventArgs(propertyName)));
			}
		}

		private void UiSafeInvokeAction(Action act)
		{
			// On the dispatcher's thread the handler runs at once; from any other thread it is
			// queued with BeginInvoke at DataBind priority and the caller returns without waiting.
			if (uiDispatcher.CheckAccess())
			{
				act();
				return;
			}
			uiDispatcher.BeginInvoke(act, DispatcherPriority.DataBind);
		}

		#endregion

		#region Internal wrappers

		#region init wrappers

		internal static RmbInitParameters GetRmbInitParameters()
		{
			RMB_INIT_PARAMETERS_NativeCompatible initPars;
			// Get wrappers share one pattern: the native call fills a NativeCompatible struct,
			// CheckResult throws on failure, and the managed type is built from the struct.
			var res = NativeMethods.GetRMBInitParameters(out initPars);
			CheckResult(res);
			return new RmbInitParameters(initPars);
		}

		internal static void SetRmbInitParameters(RmbInitParameters parameters)
		{
			// Set wrappers convert the managed object back to its native copy and pass it by
			// reference.
			var pars = parameters.GetNativeCopy();
			var res = NativeMethods.SetRMBInitParameters(ref pars);
			CheckResult(res);
		}

		#endregion init wrappers

		#region Custom menu commands

		internal static LauncherMenuParameters GetLauncherMenuParameters()
		{
			// Starts with room for 1024 chars of custom script.
			var launcherMenuParameters = new LAUNCHER_MENU_PARAMETERS_NativeCompatible {Run_custom_script_size = 1024, Run_custom_script = IntPtr.Zero};
			try
			{
				int cnt = 0;
				Rmb2ResultCode res;
				// Up to three attempts: before each, any previous buffer is freed and a new one is
				// allocated from Run_custom_script_size as the struct now holds it, so a size
				// written back on BUFFER_TOO_SMALL is used on the next try. A third too-small
				// result throws in CheckResult.
				do
				{
					if (launcherMenuParameters.Run_custom_script != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(launcherMenuParameters.Run_custom_script);
					}
					launcherMenuParameters.Run_custom_script = InteropHelper.GetPtrForCharArray((Int32) launcherMenuParameters.Run_custom_script_size);
					res = NativeMethods.GetLauncherMenuParameters(ref launcherMenuParameters);
					cnt++;
				} while (res == Rmb2ResultCode.RMB2_BUFFER_TOO_SMALL && cnt < 3);
				CheckResult(res);
				// The managed object is built before finally frees the buffer, so it must take
				// what it needs from the buffer during construction.
				return new LauncherMenuParameters(launcherMenuParameters);
			}
			finally
			{
				Marshal.FreeHGlobal(launcherMenuParameters.Run_custom_script);
			}
		}

		internal static void SetLauncherMenuParameters(LauncherMenuParameters param)
		{
			LAUNCHER_MENU_PARAMETERS_NativeCompatible menuParams = param.GetNativeCopy();
			try
			{
				var res = NativeMethods.SetLauncherMenuParameters(ref menuParams);
				CheckResult(res);
			}
			finally
			{
				// The script pointer in the native copy is released after the call whether it
				// succeeds or throws.
				Marshal.FreeHGlobal(menuParams.Run_custom_script);
			}
		}

		#endregion Custom menu commands

		#region Network configuration

		internal static NetworkAdapterParameters GetNetworkAdapterParameters()
		{
			NETWORK_ADAPTER_PARAMETERS_NativeCompatible adapterParams;
			var res = NativeMethods.GetNetworkAdapterParameters(out adapterParams);
			CheckResult(res);
			return new NetworkAdapterParameters(adapterParams);
		}

		internal static void SetNetworkAdapterParameters(NetworkAdapterParameters param)
		{
			var adapterParams = param.GetNativeCopy();
			var res = NativeMethods.SetNetworkAdapterParameters(ref adapterParams);
			CheckResult(res);
		}

		internal static NetworkShareMountParameters GetNetworkShareMountParameters()
		{
			NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible shareMountParameters;
			var res = NativeMethods.GetNetworkShareMountParameters(out shareMountParameters);
			CheckResult(res);
			return new NetworkShareMountParameters(shareMountParameters);
		}

		internal static void SetNetworkShareMountParameters(NetworkShareMountParameters param)
		{
			var shareMountParameters = param.GetNativeCopy();
			var res = NativeMethods.SetNetworkShareMountParameters(ref shareMountParameters);
			CheckResult(res);
		}

		internal static McServerDrivenModeParameters GetMcServerDrivenModeParameters()
		{
			MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible mcServerParams;
			var res = NativeMethods.GetMCServerDrivenModeParameters(out mcServerParams);
			CheckResult(res);
			return new McServerDrivenModeParameters(mcServerParams);
		}

		internal static void SetMcServerDrivenModeParameters(McServerDrivenModeParameters param)
		{
			var mcServerParams = param.GetNativeCopy();
			var res = NativeMethods.SetMCServerDrivenModeParameters(ref mcServerParams);
			CheckResult(res);
		}

		internal static McClientDrivenModeParameters GetMcClientDrivenModeParameters()
		{
			MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible mcClientParams;
			var res = NativeMethods.GetMCClientDrivenModeParameters(out mcClientParams);
			CheckResult(res);
			return new McClientDrivenModeParameters(mcClientParams);
		}

		internal static void SetMcClientDrivenModeParameters(McClientDrivenModeParameters param)
		{
			var mcClientParams = param.GetNativeCopy();
			var res = NativeMethods.SetMCClientDrivenModeParameters(ref mcClientParams);
			CheckResult(res);
		}

		#endregion Network configuration

		#region WinPE configuration

		internal static WinPeInjectDriverParameters GetWinPEinjectDriverParameters()
		{
			WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible drvparams = new WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible
																			{
																				Network_driver_list_size = 1024,
																				Storage_driver_list_size = 1024,
																				Network_driver_list = IntPtr.Zero,
																				Storage_driver_list = IntPtr.Zero
																			};
			WinPeInjectDriverParameters ret;
			try
			{
				int cnt = 0;
				Rmb2ResultCode res;
				do
				{
					// FreeHGlobal does nothing for IntPtr.Zero, so the first pass frees nothing;
					// both lists are reallocated each pass even if only one was too small, and
					// three attempts are made at most.
					Marshal.FreeHGlobal(drvparams.Storage_driver_list);
					Marshal.FreeHGlobal(drvparams.Network_driver_list);
					drvparams.Storage_driver_list = InteropHelper.GetPtrForCharArray((Int32) drvparams.Storage_driver_list_size);
					drvparams.Network_driver_list = InteropHelper.GetPtrForCharArray((Int32) drvparams.Network_driver_list_size);
					res = NativeMethods.GetWinPEinjectDriverParameters(ref drvparams);
					cnt++;
				} while (res == Rmb2ResultCode.RMB2_BUFFER_TOO_SMALL && cnt < 3);
				CheckResult(res);
				ret = new WinPeInjectDriverParameters(drvparams);
			}
			finally
			{
				Marshal.FreeHGlobal(drvparams.Storage_driver_list);
				Marshal.FreeHGlobal(drvparams.Network_driver_list);
			}
			return ret;
		}

		internal static void SetWinPEinjectDriverParameters(WinPeInjectDriverParameters source)
		{
			WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible sourceStructure = source.GetNativeCopy();
			Rmb2ResultCode res;
			try
			{
				res = NativeMethods.SetWinPEinjectDriverParameters(ref sourceStructure);
			}
			finally
			{
				// Both lists are freed before CheckResult runs, so the memory is released even
				// when the result then throws.
				Marshal.FreeHGlobal(sourceStructure.Storage_driver_list);
				Marshal.FreeHGlobal(sourceStructure.Network_driver_list);
			}
			CheckResult(res);
		}

		#endregion WinPE configuration

		#region 3rd party files

		internal static CustomImagePath GetCustomImagePath()
		{
			CUSTOM_IMAGE_PATH_NativeCompatible customImageParams;
			var res = NativeMethods.GetCustomImagePath(out customImageParams);
			CheckResult(res);
			return new CustomImagePath(customImageParams);
		}

		internal static void SetCustomImagePath(CustomImagePath param)
		{
			var customImageParams = param.GetNativeCopy();
			var res = NativeMethods.SetCustomImagePath(ref customImageParams);
			CheckResult(res);
		}

		internal static AddFileList GetAddFileList()
		{
			ADD_FILE_LIST_NativeCompatible addFileParams = new ADD_FILE_LIST_NativeCompatible
															{
																Add_file_list_size = 1024,
																Add_file_list = IntPtr.Zero
															};
			AddFileList res;
			try
			{
				int cnt = 0;
				Rmb2ResultCode ret;
				do
				{
					// Same three-attempt regrow pattern as the launcher menu, using
					// Add_file_list_size as the struct holds it before each pass.
					Marshal.FreeHGlobal(addFileParams.Add_file_list);
					addFileParams.Add_file_list = InteropHelper.GetPtrForCharArray((Int32) addFileParams.Add_file_list_size);
					ret = NativeMethods.GetAddFileList(ref addFileParams);
					cnt++;
				} while (ret == Rmb2ResultCode.RMB2_BUFFER_TOO_SMALL && cnt < 3);
				CheckResult(ret);
				res = new AddFileList(addFileParams);
			}
			finally
			{
				Marshal.FreeHGlobal(addFileParams.Add_file_list);
			}
			return res;
		}

		internal static void SetAddFileList(AddFileList sourceStructure)
		{
			ADD_FILE_LIST_NativeCompatible mcParams = sourceStructure.GetNativeCopy();
			Rmb2ResultCode ret;
			try
			{
				ret = NativeMethods.SetAddFileList(ref mcParams);
			}
			finally
			{
				// Released before CheckResult, so a failing result still frees the list.
				Marshal.FreeHGlobal(mcParams.Add_file_list);
			}
			CheckResult(ret);
		}

		#endregion 3rd party files

		#endregion Internal wrappers

		#region Internal/private helpers

		/// <summary>
		/// Returns true on success; for any other code it throws instead of returning false, so
		/// callers can ignore the return value.
		/// </summary>
		private static Boolean CheckResult(Rmb2ResultCode res, params Object[] param)
		{
			return CheckResult(null, res, param);
		}

		private static Boolean CheckResult(String customMessage, Rmb2ResultCode res, params Object[] param)
		{
			if (IsSuccsess(res))
			{
				return true;
			}
			var exc = new RmbException(customMessage, res, param);
			// The trace entry holds the local time in general short format, the code, the
			// exception message, the filtered stack and the params rendered by ErrorManager, and
			// is flushed before the throw so listeners write it before the exception propagates.
			TraceSource.TraceInformation("{0}\r\nError code {1}:{2}\r\n{3}{4}\r\n", DateTime.Now.ToString("g", CultureInfo.InvariantCulture), res, exc.Message, GetStackTraceString(), ErrorManager.ErrorManager.ValueToString(param));
			TraceSource.Flush();

			throw exc;
		}

		private static Boolean IsSuccsess(Rmb2ResultCode res)
		{
			return (res == Rmb2ResultCode.RMB2_RESULT_SUCCESS);
		}

		private static StringBuilder GetStackTraceString()
		{
			// Passing true captures file, line and column where symbol information is available;
			// otherwise those parts come out empty or zero.
			var st = new StackTrace(true);
			var sb = new StringBuilder();
			st.GetFrames()
				.Where(rc => !MethodsToSkipInStack.Any(methodToSkip => rc.GetMethod().Name.Contains(methodToSkip)))
				.ToList().ForEach(
				r =>
				sb.AppendLine(string.Format("Filename: {0} Method: {1} Line: {2} Column: {3}  ", r.GetFileName(), r.GetMethod(), r.GetFileLineNumber(), r.GetFileColumnNumber())));
			return sb;
		}

		#endregion Internal/private helpers
	}
}
