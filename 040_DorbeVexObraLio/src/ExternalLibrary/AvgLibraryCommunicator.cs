using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using DorbeVex.Client.Library.Tools;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

using Path = Alphaleonis.Win32.Filesystem.Path;
using File = Alphaleonis.Win32.Filesystem.File;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Schedule;

namespace DorbeVex.ObraLio.ExternalLibrary
{
    /// <summary>
    /// Passes backup lifecycle events to the native library through a replaceable wrapper, and
    /// keeps the backup id and start time between the begin and end calls.
    /// </summary>
    public class AvgLibraryCommunicator : Logged, ILibraryCommunicator
    {
        /// <summary>
        /// When set before construction, its result replaces the native wrapper, so the
        /// communicator can run without the native library. It is read only in the constructor.
        /// </summary>
        public static Func<LibraryWrapper> CustomImplementation { get; set; }
        
        /// <summary>
        /// Forwards each call unchanged to the native entry points.
        /// </summary>
        public class AvgLibraryWrapper : LibraryWrapper
        {
            public AvgLibraryWrapper()
            {
            } 

            public override uint Initialize()
            {
                return AvgLibraryWrapperImplementation.Initialize();
            }

            public override void Uninitialize()
            {
                AvgLibraryWrapperImplementation.Uninitialize();
            }

            public override void BackupSessionBegin(VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType)
            {
                AvgLibraryWrapperImplementation.BackupSessionBegin(backupType);
            }

            public override void BackupSessionEnd(
                int exitCode,
                VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType,
                bool isScheduled,
                bool isCancelled,
                bool serverPolicyUsed,
                long duration,
                SystemTime nextRunTime,
                string pcVersion,
                long uploadedCount,
                long uploadedSize,
                long errorCount,
                long errorSize,
                long unchangedCount,
                long unchangedSize,
                long totalCount,
                long totalSize)
            {
                AvgLibraryWrapperImplementation.BackupSessionEnd(
                    exitCode,
                    backupType,
                    isScheduled,
                    isCancelled,
                    serverPolicyUsed,
                    duration,
                    nextRunTime,
                    pcVersion,
                    uploadedCount,
                    uploadedSize,
                    errorCount,
                    errorSize,
                    unchangedCount,
                    unchangedSize,
                    totalCount,
                    totalSize);
            }

            public override bool IsBackupAllowed(string username)
            {
                return AvgLibraryWrapperImplementation.IsBackupAllowed(username);
            }
        }

        /// <summary>
        /// The calls an implementation must provide; each mirrors one native entry point.
        /// </summary>
        public abstract class LibraryWrapper
        {
            public abstract uint Initialize();

            public abstract void Uninitialize();

            public abstract void BackupSessionBegin(VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType);

            public abstract void BackupSessionEnd(
                int exitCode,
                VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType,
                bool isScheduled,
                bool isCancelled,
                bool serverPolicyUsed,
                long duration,
                SystemTime nextRunTime,
                string pcVersion,
                long uploadedCount,
                long uploadedSize,
                long errorCount,
                long errorSize,
                long unchangedCount,
                long unchangedSize,
                long totalCount,
                long totalSize);

            public abstract bool IsBackupAllowed(string username);

            protected LibraryWrapper()
            {
            }
        }
        
        /// <summary>
        /// Avg library name.
        /// </summary>
        public const string DllNameConst = "avgsos.dll";

        private string backupId;
        private DateTime backupStartTime;
        /// <summary>
        /// Fixed at construction; later changes to CustomImplementation do not affect an existing
        /// instance.
        /// </summary>
        private readonly LibraryWrapper implementationWrapper;

        /// <summary>
        /// Import Windows kernel function which can
        /// be used to specify lookup path for DLL.
        /// This should be done to each DLL that has
        /// other dependencies.
        /// </summary>
        /// <param name="lpPathName">Path to DLL.</param>
        [DllImport("kernel32.dll",
            CharSet = CharSet.Auto,
            SetLastError = true)]
        private extern static bool SetDllDirectory(string lpPathName);
        
        /// <summary>
        ///  Default contructor.
        /// </summary>
        public AvgLibraryCommunicator()
        {
            // A null factory, or a factory that returns null, falls back to the native wrapper.
            this.implementationWrapper
                = CustomImplementation?.Invoke()
                ?? new AvgLibraryWrapper();
        }

        /// <inheritdoc/>
        public uint Initialize()
        {
            // The search directory must be set before the first native call, because the library
            // is loaded when it is first called and may depend on other DLLs in the same folder.
            SetDllDirectory(AssignAvgLibraryPath());
            return this.implementationWrapper.Initialize();
        }

        /// <inheritdoc/>
        public bool IsScanningEnabled()
        {
            // Always reports scanning as enabled, although ScanFile never scans.
            return true;
        }

        /// <inheritdoc/>
        public void Uninitialize()
        {
            this.implementationWrapper.Uninitialize();
        }

        /// <summary>
        /// Notifies the Library when a backup session begins
        /// </summary>
        /// <param name="backupType">Type of backup.</param>
        /// <param name="backupId">Backup id.</param>
        public void BackupSessionBegin(BackupType backupType, string backupId)
        {
            // Kept for the end call; the id selects the image stream task in GetNextRunTime.
            this.backupId = backupId;
            backupStartTime = DateTime.Now;
            var convertedType = backupType.ToEventBackupType();
            Log.Debug("{0}", new object[]{ convertedType });
            this.implementationWrapper.BackupSessionBegin(
                convertedType);
        }


        /// <summary>
        /// Notifies the Library when a backup session ends
        /// </summary>
        /// <param name="backupType">Type of backup.</param>
        /// <param name="statistics">Statistics of the backup that has ended.</param>
        /// <param name="exception">Execution exception (e.g. cancelation exception).</param>
        public void BackupSessionEnd(BackupType backupType, IBackupStatistics statistics, Exception exception)
        {
            // An exception recorded in the statistics takes priority over the one passed in.
            var error = statistics.Exception ?? exception;
            
            // Zero is reported to the library when the backup ended without an error.
            var hresult = 0;

            if (error != null)
            {
                // A low-bandwidth failure is reported as the fixed code 1; any other error is
                // converted to its HRESULT.
                hresult = error is LowBandwidthConnectionException
                    ? 1
                    : Marshal.GetHRForException(error);
            }
            var eventBackupType = backupType.ToEventBackupType();
            var nextBakupStartTime = GetNextRunTime(backupType);
            var serverPolicyUsed
                = statistics.IsPolicyApplied && eventBackupType == VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType.Backup;

            var includesProfile = backupType.HasAll(BackupType.Scheduled);
            var isCanceled = statistics.IsBackupCanceled;
            // The value holds whole elapsed seconds and is truncated, so 90.8 seconds is reported
            // as 90. It depends on BackupSessionBegin having set the start time on this instance.
            var durationMs = (long)(DateTime.Now - this.backupStartTime).TotalSeconds;
            var versionString = ApplicationSettings.VersionString;
            var uploadedCount = statistics.UploadedFilesCount;
            var uploadedSize = statistics.UploadedFilesSize;
            var errorCount = statistics.FailedFilesCount;
            var errorSize = statistics.FailedFilesSize;
            var unchangedCount = statistics.UnchangedFilesCount;
            var unchangedSize = statistics.UnchangedFilesSize;
            var backupSetFilesCount = statistics.BackupsetFilesCount;
            var backupSetFilesSize = statistics.BackupsetFilesSize;
            
            // The next run time is formatted only when debug logging is on, to avoid building the
            // string otherwise.
            if (Log.IsDebugEnabled)
            {
                var nextRunString = string.Format(
                    "Year {0} Month {1} Day {2} Hour {3} Minute {4} Second {5} Millisecond {6}",
                nextBakupStartTime.Year,
                nextBakupStartTime.Month,
                nextBakupStartTime.Day,
                nextBakupStartTime.Hour,
                nextBakupStartTime.Minute,
                nextBakupStartTime.Second,
                nextBakupStartTime.Milliseconds);

                Log.Debug(
                    "Calling report with values {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14} {15}",
                    hresult,
                    eventBackupType,
                    includesProfile,
                    isCanceled,
                    serverPolicyUsed,
                    durationMs,
                    nextRunString,
                    versionString,
                    uploadedCount,
                    uploadedSize,
                    errorCount,
                    errorSize,
                    unchangedCount,
                    unchangedSize,
                    backupSetFilesCount,
                    backupSetFilesSize);
            }

            this.implementationWrapper.BackupSessionEnd(
                hresult,
                eventBackupType,
                includesProfile,
                // This parameter will be set by the product to: true, if the backup was
                // cancelled, false if the backup finished without being cancelled.
                isCanceled,

                // This parameter will be set by the product to: true
                // is server policy was used to make the backup
                serverPolicyUsed,

                // This parameter will be set by the product to the
                // duration (in seconds) of the backup operation.
                durationMs,

                // This parameter will be used by the product
                // to tell the Library what is the time of the
                // next scheduled backup.
                // If this is the manual backup, and the Backup
                // was not scheduled, then the NextBackupStartTime
                // will be:
                // NextBackupStartTime.Day = 0;
                // NextBackupStartTime.DayOfWeek = 0;
                // NextBackupStartTime.Hour = 0;
                // NextBackupStartTime.Millisecond = 0;
                // NextBackupStartTime.Minute = 0;
                // NextBackupStartTime.Month = 0;
                // NextBackupStartTime.Second = 0;
                // NextBackupStartTime.Year = 0;
                // If the Backup was scheduled, then the NextBackupStartTime
                // will be filled with the date/time of the next scheduled
                // backup operation.
                nextBakupStartTime,

                // This parameter will be set by the product to: the
                // name and version number of the product.
                versionString,

                // This parameter will be set by the product to: the total
                // number of successfuly uploaded files.
                uploadedCount,

                // This parameter will be set by the product to: the total size
                // (in bytes) of all the successfuly uploaded files.
                uploadedSize,

                // This parameter will be set by the product to: the number
                // of files erroneously backed up.
                errorCount,

                // This parameter will be set by the product to: the total size
                // (in bytes) of all the files erroneously backed up.
                errorSize,

                // This parameter will be set by the product to: the number
                // of files selected for the backup operation, which did not
                // make it to the datacenter because the files itselt did not
                // change (same byte size, same date/time).
                unchangedCount,

                // This parameter will be set by the product to: the total size
                // (in bytes) of all the files selected for the backup operation,
                // which did not make it to the datacenter because the files
                // itselt did not change (same byte size, same date/time).
                unchangedSize,

                // This parameter will be set by the product to: the number
                // of all the files selected in the backup operation.
                backupSetFilesCount,

                // This parameter will be set by the product to: the total size
                // (in bytes) of all the files selected in the backup operation.
                backupSetFilesSize
            );
        }

        /// <inheritdoc/>
        public bool IsBackupAllowed(string username)
        {
            return this.implementationWrapper.IsBackupAllowed(username);
        }

        /// <inheritdoc/>
        public bool ScanFile(string filePath, StringBuilder sb, uint length)
        {
            // Always returns false; no file is ever scanned.
            return false;
        }

        /// <inheritdoc/>
        public bool IsAvailable()
        {
            var fileLocation = AssignAvgLibraryPath();
            // Availability means only that the DLL exists under the folder for the process
            // bitness; the library is not loaded here.
            return File.Exists(Path.Combine(fileLocation, DllNameConst));
        }

        /// <summary>
        /// Get the time of next run scheduled task.
        /// </summary>
        /// <param name="backupType">Backup type.</param>
        /// <returns>Time of next run scheduled task.</returns>
        public SystemTime GetNextRunTime(BackupType backupType)
        {
            ScheduleTask enabledTask = null;
            ScheduleTask fullTask = null;
            ScheduleFullAndIncrementalTasks enabledTasks = null;

            // The default DateTime is what is returned when no task applies. It gives Year 1,
            // Month 1, Day 1, DayOfWeek 1 (Monday) and zero time, not all zeros.
            var nextRunTime = new DateTime();
            var finalBackupType = backupType.FinalBackupType();

            // Types that match no case leave both tasks null, so the default time is returned.
            switch (finalBackupType)
            {
                case BackupType.Online:
                    enabledTask = 
                        BackupScheduler.LoadOnlineBackupTask(VALSAFEN.Client.Core.Global.Account.Login);
                    break;

                case BackupType.ImageStream:
                    enabledTask
                        = BackupScheduler.LoadImageStreamTask(VALSAFEN.Client.Core.Global.Account.Login, backupId);
                    break;

                case BackupType.Exchange:
                    enabledTasks = BackupScheduler.LoadExchangeTasks(VALSAFEN.Client.Core.Global.Account.Login);
                    break;

                case BackupType.MsSql:
                    enabledTasks = BackupScheduler.LoadMSSqlTasks(VALSAFEN.Client.Core.Global.Account.Login);
                    break;

                case BackupType.None:
                    break;
            }

            // Exchange and SQL schedules keep separate incremental and full tasks, and the earlier
            // of their two times is used.
            if (enabledTasks != null)
            {
                enabledTask = enabledTasks.Incremental;
                fullTask = enabledTasks.Full;
            }

            // A task time is converted to UTC even when it is the default value.
            if (enabledTask != null)
            {
                nextRunTime = enabledTask.NextRunTime.ToUniversalTime();
            }

            if (fullTask != null)
            {
                var fullNextRunTime = fullTask.NextRunTime.ToUniversalTime();

                // The earlier time wins. For example, incremental at 10:00 and full at 08:00 gives
                // 08:00. When there is no incremental time, the full time is used.
                if (fullNextRunTime != default(DateTime)
                    && (fullNextRunTime < nextRunTime
                        || enabledTask == null
                        || enabledTask.NextRunTime == default(DateTime)))
                {
                    nextRunTime = fullNextRunTime;
                }
            }


            // Every component fits in a ushort: year 1–9999, day of week 0–6, milliseconds 0–999.
            return new SystemTime
            {
                Year = (ushort)nextRunTime.Year,
                Month = (ushort)nextRunTime.Month,
                Day = (ushort)nextRunTime.Day,
                DayOfWeek = (ushort)nextRunTime.DayOfWeek,
                Hour = (ushort)nextRunTime.Hour,
                Minute = (ushort)nextRunTime.Minute,
                Second = (ushort)nextRunTime.Second,
                Milliseconds = (ushort)nextRunTime.Millisecond
            };
        }

        /// <summary>
        /// The native DLL is expected in an x64 or x86 subfolder next to this assembly, chosen by
        /// the bitness of the running process, because a process can load only a DLL of its own
        /// bitness.
        /// </summary>
        private static string AssignAvgLibraryPath()
        {
            var assemblyLocation = Assembly.GetExecutingAssembly().Location;

            return Path.Combine(
                Path.GetDirectoryName(assemblyLocation),
                PlatformCheck.Is64BitProcess ? "x64" : "x86");
        }

        /// <summary>
        /// Avg library communication class.
        /// </summary>
        private static class AvgLibraryWrapperImplementation
        {
            /// <summary>
            /// These entry points are resolved by file name, so they rely on the search directory
            /// that Initialize sets.
            /// </summary>
            [DllImport("avgsos.dll", CharSet = CharSet.Unicode)]
            public static extern uint Initialize();

            [DllImport("avgsos.dll", CharSet = CharSet.Unicode)]
            public static extern void Uninitialize();

            [DllImport("avgsos.dll", CharSet = CharSet.Unicode)]
            public static extern void BackupSessionBegin(VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType);

            /// <summary>
            /// The parameter order and types must match the native export exactly, because
            /// arguments are passed by position.
            /// </summary>
            [DllImport("avgsos.dll", CharSet = CharSet.Unicode)]
            public static extern void BackupSessionEnd(
                int exitCode,
                VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType backupType,
                bool isScheduled,
                bool isCancelled,
                bool serverPolicyUsed,
                long duration,
                SystemTime nextRunTime,
                string pcVersion,
                long uploadedCount,
                long uploadedSize,
                long errorCount,
                long errorSize,
                long unchangedCount,
                long unchangedSize,
                long totalCount,
                long totalSize);

            [DllImport("avgsos.dll", CharSet = CharSet.Unicode)]
            public static extern bool IsBackupAllowed(string username);
        }
    }
}
