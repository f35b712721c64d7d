// Stand-in for the native Jallero/SlimPlatform bare-metal imaging engine that part 001 calls through
// JalleroWrapper (the native library is not available; it images Windows volumes). It keeps each
// handle's settings in memory; an operation reports Start, progress, one message per volume and
// Complete(Success) on a worker thread, and touches no volume. A backup leaves one small record
// (<backup id>.backupset: creation time, full or not, volumes) in its data-catalog folder, which
// DataCatalog_EnumBackupSet lists, in this process or a later one. A catalog path's backslashes are
// folder separators here too (one way, with or without MONO_IOMAP). A restore of a backup the catalog
// does not hold, or a catalog that cannot be written, reports Error and Complete(Error), as the engine
// reports its failures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Ixvetor.SlimPlatform.Wrapper.Shared.Callbacks;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;

namespace Ixvetor.SlimPlatform.Wrapper
{
    public static class JalleroWrapper
    {
        private class Job
        {
            public string Kind;
            public string DataCatalog;
            public string BackupId;
            public bool Full;
            public readonly List<string> Volumes = new List<string>();
            public readonly Dictionary<string, object> Settings = new Dictionary<string, object>();
            public StartCallback Start;
            public ChangedProgressCallback Progress;
            public MessageCallback Message;
            public CompleteCallback Complete;
            public ErrorCallback Error;
            public Thread Worker;
            public volatile bool Cancelled;
        }

        private static readonly object Sync = new object();
        private static readonly Dictionary<int, Job> Jobs = new Dictionary<int, Job>();
        private const string BackupSetExtension = ".backupset";
        private static int _lastHandle;

        public static string BaseDirectoryPath => AppDomain.CurrentDomain.BaseDirectory;
        public static string DllPath => System.IO.Path.Combine(BaseDirectoryPath, "SlimPlatform.dll");
        public static bool LibsWasLoadedIntoCurrentProcess { get; private set; }

        public static void ResolveLibraries() => LibsWasLoadedIntoCurrentProcess = true;
        public static void UnloadLibrary() => LibsWasLoadedIntoCurrentProcess = false;

        private static int NewHandle(string kind, string dataCatalog = null, string backupId = null)
        {
            lock (Sync)
            {
                var handle = ++_lastHandle;
                Jobs[handle] = new Job { Kind = kind, DataCatalog = dataCatalog, BackupId = backupId };
                return handle;
            }
        }

        private static Job Get(int handle)
        {
            lock (Sync)
                return Jobs[handle];
        }

        private static void Set(int handle, string name, object value) => Get(handle).Settings[name] = value;

        // Operation
        public static void Physical_AddObserver(int handle, IntPtr context, StartCallback start, ChangedProgressCallback progress,
            MessageCallback message, CompleteCallback complete, ErrorCallback error)
        {
            var job = Get(handle);
            job.Start = start;
            job.Progress = progress;
            job.Message = message;
            job.Complete = complete;
            job.Error = error;
        }

        public static void Physical_SetLogName(int handle, string logFilePath) => Set(handle, "LogName", logFilePath);

        public static void Physical_ExecuteAsync(int handle)
        {
            var job = Get(handle);
            job.Worker = new Thread(() => Run(handle, job)) { IsBackground = true };
            job.Worker.Start();
        }

        private static void Run(int id, Job job)
        {
            job.Start?.Invoke(IntPtr.Zero, id);
            try
            {
                if (job.Kind == "Restore" && !File.Exists(BackupSetFile(job.DataCatalog, job.BackupId)))
                    throw new FileNotFoundException($"No backup {job.BackupId} in the data catalog {job.DataCatalog}");
                var steps = Math.Max(1, job.Volumes.Count);
                for (var i = 0; i < steps; i++)
                {
                    if (job.Cancelled)
                    {
                        job.Complete?.Invoke(IntPtr.Zero, id, ResultStatus.Cancelled);
                        return;
                    }
                    var what = job.Volumes.Count > 0 ? job.Volumes[i] : job.DataCatalog;
                    job.Message?.Invoke(IntPtr.Zero, id, 0, $"{job.Kind} {what}");
                    job.Progress?.Invoke(IntPtr.Zero, id, i + 1, steps);
                }
                if (job.Kind == "Backup")
                {
                    Directory.CreateDirectory(CatalogFolder(job.DataCatalog));
                    File.WriteAllLines(BackupSetFile(job.DataCatalog, job.BackupId),
                        new[] { DateTime.UtcNow.ToFileTimeUtc().ToString(), job.Full.ToString(), string.Join(",", job.Volumes) });
                }
            }
            catch (Exception ex)
            {
                job.Error?.Invoke(IntPtr.Zero, id, ex.Message, ex.HResult);
                job.Complete?.Invoke(IntPtr.Zero, id, ResultStatus.Error);
                return;
            }
            job.Complete?.Invoke(IntPtr.Zero, id, ResultStatus.Success);
        }

        private static string CatalogFolder(string dataCatalog) => dataCatalog?.Replace('\\', Path.DirectorySeparatorChar);

        private static string BackupSetFile(string dataCatalog, string backupId) => Path.Combine(CatalogFolder(dataCatalog), backupId + BackupSetExtension);

        public static void Physical_Wait(int handle) => Get(handle).Worker?.Join();

        public static void Physical_Cancel(int handle)
        {
            Job job;
            lock (Sync)
                Jobs.TryGetValue(handle, out job);
            if (job != null)
                job.Cancelled = true;
        }

        public static void Physical_CloseHandle(int handle)
        {
            lock (Sync)
                Jobs.Remove(handle);
        }

        // Backup
        public static int Backup_CreateHandle()
        {
            var handle = NewHandle("Backup");
            Get(handle).BackupId = Guid.NewGuid().ToString();
            return handle;
        }

        public static int Backup_GetBackupId(int handle) => Math.Abs(Get(handle).BackupId.GetHashCode());
        public static void Backup_SetDataCatalog(int handle, string path) => Get(handle).DataCatalog = path;
        public static void Backup_SetUseJalleroSnapshot(int handle, bool value) => Set(handle, "UseJalleroSnapshot", value);
        public static void Backup_SetContainerBlockSize(int handle, uint value) => Set(handle, "ContainerBlockSize", value);
        public static void Backup_SetUseVss(int handle, bool value) => Set(handle, "UseVss", value);
        public static void Backup_SetFullBackup(int handle, bool value) => Get(handle).Full = value;
        public static void Backup_SetFileBackup(int handle, bool value) => Set(handle, "FileBackup", value);
        public static void Backup_SetCredential(int handle, string login, string password) => Set(handle, "Login", login);
        public static void Backup_SetContainerType(int handle, string containerType) => Set(handle, "ContainerType", containerType);
        public static void Backup_SetTroubleshootMode(int handle, int mode) => Set(handle, "TroubleshootMode", mode);
        public static void Backup_AddVolume(int handle, string volume) => Get(handle).Volumes.Add(volume);
        public static void Backup_AddIncludesMask(int handle, string volume, string mask, bool recursive) => Set(handle, "Include " + volume + mask, recursive);
        public static void Backup_AddExcludeMask(int handle, string volume, string mask, bool recursive) => Set(handle, "Exclude " + volume + mask, recursive);
        public static void Backup_SetSmartIncrements(int handle, bool value) => Set(handle, "SmartIncrements", value);
        public static void Backup_SetLiveFs(int handle, bool value) => Set(handle, "LiveFs", value);
        public static void Backup_AddExludeVssWriter(int handle, string writer) => Set(handle, "ExcludeVssWriter " + writer, true);
        public static void Backup_SetKeyId(int handle, string keyId) => Set(handle, "KeyId", keyId);
        public static void Backup_SetEncryptionKey(int handle, string key, int keySize) => Set(handle, "KeySize", keySize);

        // Restore
        public static int Restore_CreateHandle(string dataCatalogPath, string backupId) => NewHandle("Restore", dataCatalogPath, backupId);
        public static void Restore_AddAllVolumes(int handle) => Set(handle, "AllVolumes", true);
        public static void Restore_AddVolume(int handle, string volume) => Get(handle).Volumes.Add(volume);
        public static void Restore_AddTargetVolume(int handle, string source, string target, bool proportional) => Set(handle, "Target " + source, target);
        public static void Restore_AddTargetDisk(int handle, uint source, uint target) => Set(handle, "TargetDisk " + source, target);
        public static void Restore_AddCopyMask(int handle, string volume, string mask, bool recursive) => Set(handle, "Copy " + volume + mask, recursive);
        public static void Restore_SetCredential(int handle, string login, string password) => Set(handle, "Login", login);
        public static void Restore_SetRestoreLayout(int handle, bool value) => Set(handle, "RestoreLayout", value);
        public static void Restore_SetRestorePath(int handle, string path) => Set(handle, "RestorePath", path);
        public static void Restore_SetSelectiveRestore(int handle, bool value) => Set(handle, "SelectiveRestore", value);
        public static void Restore_SetFiles(int handle, bool value) => Set(handle, "Files", value);
        public static void Restore_SetProportionalRestore(int handle, bool value) => Set(handle, "ProportionalRestore", value);
        public static void Restore_SetKeyId(int handle, string keyId) => Set(handle, "KeyId", keyId);
        public static void Restore_SetEncryptionKey(int handle, string key, int keySize) => Set(handle, "KeySize", keySize);
        public static void Restore_SetRecoveryScheme(int handle, string json) => Set(handle, "RecoveryScheme", json);
        public static void Restore_SetIgnoreFoldersStructure(int handle, bool value) => Set(handle, "IgnoreFoldersStructure", value);

        // Retention
        public static int Retention_CreateHandle(string dataCatalogPath) => NewHandle("Retention", dataCatalogPath);
        public static void Retention_AddBackupId(int handle, string backupId) => Get(handle).Volumes.Add(backupId);
        public static void Retention_SetCredential(int handle, string login, string password) => Set(handle, "Login", login);
        public static void Retention_SetKeyId(int handle, string keyId) => Set(handle, "KeyId", keyId);

        // Data catalog
        public static int DataCatalog_CreateHandle(string dataCatalogPath, string login, string password, string logFileName, uint timeout)
            => NewHandle("DataCatalog", dataCatalogPath);

        public static void DataCatalog_EnumBackupSet(int handle, IntPtr context, EnumBackupSetCallback callback)
        {
            var dataCatalog = CatalogFolder(Get(handle).DataCatalog);
            var sets = Directory.Exists(dataCatalog) ? Directory.GetFiles(dataCatalog, "*" + BackupSetExtension).Select(ReadBackupSet).OrderBy(set => set.CreationTime).ToArray() : new BackupSetInfo[0];
            foreach (var set in sets)
            {
                var info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BackupSetInfo)));
                try
                {
                    Marshal.StructureToPtr(set, info, false);
                    callback(context, info);
                }
                finally
                {
                    Marshal.DestroyStructure(info, typeof(BackupSetInfo));
                    Marshal.FreeHGlobal(info);
                }
            }
        }

        private static BackupSetInfo ReadBackupSet(string file)
        {
            var lines = File.ReadAllLines(file);
            return new BackupSetInfo { BackupId = Path.GetFileNameWithoutExtension(file), CreationTime = long.Parse(lines[0]), IsFullBackup = bool.Parse(lines[1]), Volumes = lines[2] };
        }
    }
}
