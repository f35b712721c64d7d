/*
 * Uploads files to a backup server on background tasks. Start launches parallelFilesCount workers
 * and one packet worker. Each file worker takes a FileEntryHash from the shared blocking queue,
 * then zips, encrypts and streams that file into an UploadStream, and asks the protector to
 * protect it on the server. The packet worker takes chunks from the ChunkBuilder and hands each
 * one to the task executor. That upload packs the chunk, checks its length and CRC32 against the
 * server's answer, has the server extract it and then protects the files it contained. Every
 * result is reported through FileEvents. Finish must follow Start to shut the workers down in
 * order.
 */
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine.Chunks;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Engine.FS;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Threading;
using VALSAFEN.Client.Core.Upload;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Client.Core.Web;
using Ionic.Zip;
using Ionic.Zlib;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Path = System.IO.Path;

namespace VALSAFEN.Client.Core.Engine;

internal class UploaderService : Logged, IUploaderService
{
    /// <summary>
    /// Single source of the protected, failed and progress notifications raised by all workers;
    /// callers subscribe through the FileEvents property.
    /// </summary>
    private readonly FileEvents fileEvents = new FileEvents();

    private readonly IBackupServer backupServer;

    /// <summary>
    /// Shared chunk-size source: UploadPacket reports successful sizes to it, and the retry
    /// callback compares its ChunkSize before and after reporting a failure to a clone.
    /// </summary>
    private readonly IChunkDispenser dispenser;

    private readonly IEncKey encKey;

    private readonly IFileSystem fileSystem;

    /// <summary>
    /// Created in the constructor with the linked cancellation token; the packet worker takes
    /// chunks from it and the retry path puts packets back into it.
    /// </summary>
    private readonly ChunkBuilder<ServerFileEntry> chunkBuilder;

    private readonly IFileProtector protector;

    /// <summary>
    /// Number of long-running file workers Start launches; the constructor rejects values below 1.
    /// </summary>
    private readonly int parallelFilesCount;

    /// <summary>
    /// Concurrency given to the task executor that runs chunk uploads; the constructor rejects
    /// values below 1.
    /// </summary>
    private readonly int parallelChunksCount;

    private readonly IWebExecutorFactory executorFactory;
    private readonly IRestransfer restransfer;

    /// <summary>
    /// Holds the logging continuations of the file workers rather than the workers themselves;
    /// Finish waits on them.
    /// </summary>
    private readonly List<Task> uploadFileLongTasks = new List<Task>();

    /// <summary>
    /// Files to upload one at a time; file workers block on it until an item arrives, adding is
    /// completed, or the linked token is cancelled.
    /// </summary>
    private readonly BlockingCollection<FileEntryHash> uploadQueue;

    private readonly ITaskExecutor taskExecutor;

    /// <summary>
    /// Stays null until Start runs; Finish only quits the chunk builder and waits for packet work
    /// when it is set.
    /// </summary>
    private Task uploadPacketsLongTask;

    /// <summary>
    /// Prevents a second Start; nothing in this class resets it.
    /// </summary>
    private bool isStarted;
    /// <summary>
    /// Shared with the caller; receives files whose modification time changed after they were
    /// queued, so they can be handled outside this upload.
    /// </summary>
    private readonly ConcurrentBag<FileEntryHash> lockedFiles;

    public IWebProxy UploadProxy => backupServer.Proxy;

    public Uri UploadUri => restransfer.UploadUri;

    public IChunkDispenser Dispenser => dispenser;
    public ChunkBuilder<ServerFileEntry> ChunkBuilder => chunkBuilder;
    public FileEvents FileEvents => fileEvents;
    public IWebExecutorFactory ExecutorFactory => executorFactory;

    /// <summary>
    /// All fields are assigned before the counts are checked, so an invalid count throws
    /// ArgumentException after the chunk builder already exists; the task executor is created last.
    /// </summary>
    public UploaderService(BlockingCollection<FileEntryHash> uploadQueue, IEncKey encKey, IFileSystem fileSystem,
        IChunkDispenser dispenser, IBackupServer backupServer, IRestransfer restransfer, IFileProtector protector, 
        int parallelFilesCount, int parallelChunksCount, 
        IWebExecutorFactory executorFactory,ConcurrentBag<FileEntryHash> lockedFiles)
    {
        this.chunkBuilder = new ChunkBuilder<ServerFileEntry>(dispenser, executorFactory.LinkedCancel);
        this.uploadQueue = uploadQueue;
        this.encKey = encKey;
        this.fileSystem = fileSystem;
        this.dispenser = dispenser;
        this.backupServer = backupServer;
        this.restransfer = restransfer;
        this.protector = protector;
        this.parallelFilesCount = parallelFilesCount;
        this.parallelChunksCount = parallelChunksCount;
        this.executorFactory = executorFactory;
        this.lockedFiles = lockedFiles;
        if (parallelFilesCount < 1)
        {
            throw new ArgumentException("Expecting at least one upload thread");
        }

        if (parallelChunksCount < 1)
        {
            throw new ArgumentException("Expecting at least one upload task");
        }

        if (Log.IsInfoEnabled)
        {
            Log.Info("Will use [{0}] parallel files upload.", parallelFilesCount);
            Log.Info("Will use [{0}] parallel chunks upload.", parallelChunksCount);
        }

        this.taskExecutor = TaskExecutorFactory.Create(parallelChunksCount);
    }

    /// <summary>
    /// Shuts down in order. It waits for the file workers and drains the executor. Then, if Start
    /// ran, it quits the chunk builder, waits for the packet worker and drains the executor again,
    /// because the packet worker may have queued chunk uploads after the first drain.
    /// </summary>
    public void Finish()
    {
        using (Operation operation = this.Operation())
        {
            operation.Operation("Waiting for uploadingFileLongTasks...", () => Task.WaitAll(uploadFileLongTasks.ToArray()));
            taskExecutor.WaitAll();

            if (uploadPacketsLongTask != null)
            {
                operation.Debug("chunkBuilder.Quit");
                chunkBuilder.Quit();
                uploadPacketsLongTask.Wait();
                taskExecutor.WaitAll();
            }
        }
    }

    /// <summary>
    /// Launches the file workers and the packet worker as long-running tasks. Each task gets a
    /// continuation that logs its faults, so the stored tasks complete even when a worker throws.
    /// </summary>
    public void Start(CancellationToken cancel)
    {
        if (isStarted)
        {
            throw new ApplicationException("Uploader Service is already started");
        }

        isStarted = true;

        for (int i = 0; i < parallelFilesCount; i++)
        {
            // The continuation label needs its own copy because the for-loop variable is shared
            // across iterations.
            var i1 = i;
            Task longTask = Task.Factory.StartNew(this.UploadFileLongTask, cancel, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning, TaskScheduler.Current)
                .ContinueWith(t => this.Continuation(t, $"UploadFileTask#{i1}"));
            uploadFileLongTasks.Add(longTask);
        }

        uploadPacketsLongTask = Task.Factory.StartNew(this.UploadPacketsLongTask, cancel, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning, TaskScheduler.Current)
            .ContinueWith(t => this.Continuation(t, "UploadPacketTask"));
    }

    /// <summary>
    /// A chunk of one file is reported by that file's path; larger chunks are reported by the guid
    /// with a pack-of-N label. A count of zero or more marks the protection phase with a
    /// percentage, for example count 40 in a 100-file chunk gives Percentage(40, 100). A negative
    /// count, as UploadPackets starts with -1, marks the uploading phase with no percentage.
    /// </summary>
    private static ProgressItem CreateProgressItemForPacket(Chunk<ServerFileEntry> chunk, string guid, long count, Exception ex, bool completed, bool cancelled)
    {
        ProgressItem pitem;
        if (chunk.Count == 1)
        {
            pitem = new ProgressItemBySource(chunk.Packets.First().Info.Entry.Path);
        }
        else
        {
            pitem = new ProgressItemByIdentifier(guid, string.Format(Resources.UploaderService_PackOf0Files, chunk.Count));
        }

        if (count >= 0)
        {
            pitem.OperationName = Resources.UploaderService_Protection;
            pitem.Progress = new Percentage(count, chunk.Count);
        }
        else
        {
            pitem.OperationName = Resources.UploaderService_Uploading;
        }

        pitem.ProgressUnit = ProgressUnit.File;
        pitem.Exception = ex;
        pitem.IsCompleted = completed;
        pitem.IsCancelled = cancelled;

        return pitem;
    }

    /// <summary>
    /// Waiting on the finished task surfaces its exception, which is logged under the source label
    /// unless the task was cancelled. The exception is not rethrown, so the continuation itself
    /// ends normally.
    /// </summary>
    private void Continuation(Task task, string source)
    {
        try
        {
            task.Wait();
        }
        catch (AggregateException e)
        {
            if (!task.IsCanceled)
            {
                Log.Error(e, source);
            }
        }
    }

    /// <summary>
    /// The backup server picks a directory for the given size, and the destination file is created
    /// under that directory with the given name.
    /// </summary>
    public RestransferFile GetRestransferFile(long size, string name, WebExecutor executor)
    {
        string directory = backupServer.GetUploadPath(size, executor);
        return restransfer.NewDestinationFile(Path.Combine(directory, name));
    }

    /// <summary>
    /// Sends the files to the protector in slices made by Slice(100). Each protected item raises
    /// OnProtected and each per-file error gets a failure report. If a whole slice throws, every
    /// file in it is counted and reported as failed. The return value counts handled files whether
    /// or not they succeeded.
    /// </summary>
    private long ProtectFiles(ServerFileEntry[] serverFiles, string serverDirectory, Func<long, Exception, bool, bool, ProgressItem> pitemCreator = null, ProgressItemOperation operation = ProgressItemOperation.Regular)
    {
        long processed = 0;
        foreach (IEnumerable<ServerFileEntry> items in serverFiles.Slice(100))
        {
            try
            {
                FileProtector.ProtectResponse response = protector.Protect(items, serverDirectory);
                foreach (IProtectRecord protectedItem in response.ProtectedItems)
                {
                    fileEvents.OnProtected(protectedItem);
                }

                foreach (FileProtector.FileNotProtectedException error in response.Errors)
                {
                    ReportProtectionFail(error.ServerFile.Entry.Path, error, executorFactory.UserCancel.IsCancellationRequested, operation);
                }

                processed += response.ProtectedItems.Count + response.Errors.Count;
            }
            catch (Exception ex)
            {
                foreach (ServerFileEntry item in items)
                {
                    processed++;
                    ReportProtectionFail(item.Entry.Path, ex, executorFactory.UserCancel.IsCancellationRequested, operation);
                }
            }
            finally
            {
                if (pitemCreator != null)
                {
                    // Runs after every slice, so progress is cumulative; completed is always true
                    // here and cancelled reflects the user token at that moment.
                    ProgressItem pitem = pitemCreator(processed, null, true, executorFactory.UserCancel.IsCancellationRequested);
                    pitem.Operation = operation;
                    fileEvents.OnProgress(pitem);
                }
            }
        }

        return processed;
    }

    /// <summary>
    /// Raises the failure event, then a completed progress item carrying the exception, so
    /// listeners see both the failure and the end of that path's progress.
    /// </summary>
    private void ReportFail(string operationName, string path, Exception ex, bool cancelled, ProgressItemOperation operation = ProgressItemOperation.Regular)
    {
        fileEvents.OnFailed(path, ex);
        ProgressItemBySource pitem = new ProgressItemBySource(path) { OperationName = operationName };
        pitem.Operation = operation;
        pitem.Exception = ex;
        pitem.IsCompleted = true;
        pitem.IsCancelled = cancelled;
        fileEvents.OnProgress(pitem);
    }
    private void ReportProtectionFail(string path, Exception ex, bool cancelled, ProgressItemOperation operation = ProgressItemOperation.Regular)
    {
        ReportFail(Resources.UploaderService_Protecting, path, ex, cancelled, operation);
    }
    private void ReportUploadingFail(string path, Exception ex, bool cancelled, ProgressItemOperation operation = ProgressItemOperation.Regular)
    {
        ReportFail(Resources.UploaderService_Uploading, path, ex, cancelled, operation);
    }

    /// <summary>
    /// Each file is streamed straight to the server rather than packed into a chunk, then protected
    /// on its own. The 256 KiB buffer is reused for every file this worker handles.
    /// </summary>
    private void UploadFileLongTask()
    {
        using (Operation operation = this.Operation("Long running file upload task"))
        {
            byte[] buffer = new byte[262144];
            // TryTake with an infinite timeout returns false only once the queue is completed and
            // empty; cancelling the linked token throws OperationCanceledException instead.
            while (uploadQueue.TryTake(out FileEntryHash fileEntry, Timeout.Infinite, executorFactory.LinkedCancel))
            {
                if (executorFactory.IsCancellationRequested)
                {
                    operation.Info("Canceling");
                    break;
                }

                // The random name is used both for the server file (name.zip.aes256) and for the
                // single zip entry inside it.
                string name = Guid.NewGuid().ToString("N");

                ServerFileEntry serverFile = new ServerFileEntry(fileEntry, $"{name}.zip.aes256");

                Exception exception = null;
                // processed is the source length and serves as the progress total; local counts
                // source bytes read so far.
                long processed = fileEntry.Entry.Length;
                long local = 0;
                bool protection = false;
                try
                {
                    // A changed modification time means the file was written after it was queued,
                    // so it goes to lockedFiles and is skipped. The finally block still emits a
                    // completed item for it.
                    if (fileSystem.GetFileEntry(fileEntry.Entry.PhysicalPath).ModifiedUtc != fileEntry.Entry.ModifiedUtc)
                    {
                        this.lockedFiles.Add(fileEntry);
                        operation.Info("File {0} is locked and will be processed separately.", fileEntry.Entry.Path);
                        continue;
                    }

                    int blockSize;
                    long localReport = 0;
                    IRestransferFile restransferFile;
                    // Writes pass through zip, then CryptoStream, then UploadStream. Nested
                    // disposal closes the zip first so its trailer is encrypted, then the final
                    // cipher block is flushed, then the upload stream closes.
                    using (UploadStream dest = new UploadStream(serverFile, this))
                    {
                        using (var source = fileSystem.OpenRead(fileEntry.Entry.PhysicalPath, isAsync: false))
                        using (var encryptor = encKey.GetEncryptor(executorFactory.CreateExecutor()))
                        {
                            blockSize = encryptor.OutputBlockSize;

                            using (var cs = new CryptoStream(dest, encryptor, CryptoStreamMode.Write))
                            {
                                using (var zip = new ZipOutputStream(cs, true))
                                {
                                    // Zip64 is allowed as needed only for files over 3 GiB
                                    // (3221225472 bytes); smaller files keep the default setting.
                                    zip.EnableZip64 = fileEntry.Entry.Length > 3221225472L ? Zip64Option.AsNecessary : Zip64Option.Default;
                                    ZipEntry entry = zip.PutNextEntry(name);
                                    entry.CompressionLevel = CompressionLevel.Default;
                                    // A default timestamp is not copied into the entry; otherwise
                                    // the UTC time is converted to local time for the zip.
                                    if (fileEntry.Entry.ModifiedUtc != default)
                                    {
                                        entry.ModifiedTime = fileEntry.Entry.ModifiedUtc.ToLocalTime();
                                    }

                                    int read;
                                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        // On cancellation the upload stream is marked as aborted
                                        // and reading stops, but the enclosing disposals still
                                        // run.
                                        if (executorFactory.IsCancellationRequested)
                                        {
                                            dest.Abort = true;
                                            operation.Debug("Canceling");
                                            break;
                                        }

                                        zip.Write(buffer, 0, read);

                                        local += read;

                                        // Progress is sent only once the upload stream has a
                                        // destination file, and only after its length has grown by
                                        // more than Const.File.HalfMegabyte since the last report.
                                        // The item shows source bytes read against the source
                                        // length.
                                        if (dest.RestrasferFile != null)
                                        {
                                            long length = dest.Length;
                                            if (length > 0
                                                && (length - localReport) > Const.File.HalfMegabyte)
                                            {
                                                localReport = length;
                                                ProgressItem pitem = new ProgressItemBySource(fileEntry.Entry.Path, Resources.UploaderService_Uploading, local, processed);
                                                pitem.Operation = ProgressItemOperation.UploadingLargeFile;
                                                fileEvents.OnProgress(pitem);
                                            }
                                        }
                                    }
                                }
                                // Writes the padded last block after the zip stream, opened with
                                // leaveOpen true, has written its trailer; the block-size check
                                // below depends on this.
                                cs.FlushFinalBlock();
                            }
                        }
                        // Read before UploadStream is disposed; a null value later means nothing
                        // is protected for this file.
                        restransferFile = dest.RestrasferFile;
                    }
                    // From here the whole source counts as transferred, and protection records
                    // that any later failure belongs to the protect phase.
                    local = processed;
                    protection = true;
                    if (!executorFactory.IsCancellationRequested)
                    {
                        // Encrypted output must be a whole number of cipher blocks. For example,
                        // with a 16-byte block 1040 bytes pass and 1041 bytes throw.
                        if (serverFile.Size % blockSize != 0)
                        {
                            throw new FileProtector.FileNotProperlyUploadedException(serverFile);
                        }

                        // Protects this single file in the server directory the upload used, with
                        // no per-slice progress creator.
                        if (restransferFile != null)
                        {
                            ProgressItem pitem = new ProgressItemBySource(fileEntry.Entry.Path, Resources.UploaderService_Protecting, local, processed);
                            pitem.Operation = ProgressItemOperation.UploadingLargeFile;
                            fileEvents.OnProgress(pitem);
                            operation.Info("Going to protect 1 file.");
                            ProtectFiles(new[] { serverFile },
                                restransferFile.ServerDirectory
                                , null,ProgressItemOperation.UploadingLargeFile);

                        }
                    }

                }
                catch (Exception ex)
                {
                    // Every failure, including cancellation exceptions, is logged and reported as
                    // an upload failure, and the loop moves on to the next file.
                    operation.Error(ex, fileEntry.Entry.Path);

                    exception = ex;
                    ReportUploadingFail(fileEntry.Entry.Path, exception, executorFactory.IsCancellationRequested, ProgressItemOperation.UploadingLargeFile);
                }
                finally
                {
                    // Always ends the file with a completed item. On error its label switches to
                    // protecting or uploading depending on the phase reached.
                    ProgressItemBySource pitem = new ProgressItemBySource(fileEntry.Entry.Path, Resources.UploaderService_Protected, local, processed);
                    if (exception != null)
                    {
                        pitem.OperationName = protection ? Resources.UploaderService_Protecting : Resources.UploaderService_Uploading;
                        pitem.Exception = exception;
                    }

                    pitem.Operation = ProgressItemOperation.UploadingLargeFile;
                    pitem.IsCompleted = true;
                    pitem.IsCancelled = executorFactory.UserCancel.IsCancellationRequested;
                    fileEvents.OnProgress(pitem);
                }
            }

            // When the loop ends because of cancellation, the chunk builder is quit and the queue
            // is closed, so blocked TryTake calls in other workers return once it drains. Then the
            // cancellation is thrown through executorFactory.
            if (executorFactory.IsCancellationRequested)
            {
                operation.Info("Thread canceled");
                chunkBuilder.Quit();
                uploadQueue.CompleteAdding();
                executorFactory.ThrowIfCancellationRequested();
            }
        }
    }

    /// <summary>
    /// Packs the chunk into one buffer and uploads it under a random .zip name. It then compares
    /// the server's length and CRC32 with local values, ignoring the case of the CRC text. On a
    /// match it records success with the dispenser, has the server extract and then delete the
    /// pack, and returns the upload's server directory for protection.
    /// </summary>
    private string UploadPacket(Chunk<ServerFileEntry> chunk, Func<Exception, WebExecutor.ContinueActions> canContinueCallback)
    {
        var op = Operation.Current;

        var buffer = chunk.MakePacketContent(item=>item.Name);
        RestransferFile dest = GetRestransferFile(buffer.Length, $"{Guid.NewGuid():N}.zip", executorFactory.CreateExecutor());

        op?.Info("UPLOADING PACKET={0} (FilesCount={1}, ContentLength={2})", dest.ServerFilePath, chunk.Count, buffer.Length);

        // The callback decides for each upload error whether the upload continues, breaks or fails
        // by rethrowing.
        Position serverPosition = dest.Upload(buffer, 0, true, executorFactory.CreateExecutor(),canContinueCallback);


        Position cpms = new Position(buffer.Length, CRC32.Calc(buffer));


        // The length is checked before the checksum, so a truncated upload is reported as a size
        // mismatch.
        if (buffer.Length != serverPosition.length)
        {
            throw SizeMismatchException.New(cpms, serverPosition, dest.ServerFileName, buffer.Length);
        }

        if (!string.Equals(cpms.crc32, serverPosition.crc32, StringComparison.OrdinalIgnoreCase))
        {
            throw CheckSumMismatchException.New(cpms, serverPosition, dest.ServerFileName, buffer.Length);
        }

        dispenser.ChunkSucceed(buffer.Length);

        op?.Info("UPLOAD COMPLETED. Going to extract pack->dispose pack->protect {0} files.", chunk.Count);

        backupServer.ExtractFile(dest.ServerFilePath, buffer.Length, executorFactory.CreateExecutor());
        backupServer.DeleteFile(dest.ServerFilePath, executorFactory.CreateExecutor());
        return dest.ServerDirectory;
    }

    /// <summary>
    /// Uploads one chunk in up to 10 attempts. Only RestransferWarningException leads to another
    /// attempt. Cancellation stops quietly, and any other error ends the loop with that exception
    /// in the final progress item.
    /// </summary>
    private void UploadPackets(string guid, Chunk<ServerFileEntry> chunk)
    {
        using (Operation operation = this.Operation("Uploading packet", chunk.Count))
        {
            Func<long, Exception, bool, bool, ProgressItem> pitemCreator = (count, ex, completed, cancelled) => 
                CreateProgressItemForPacket(chunk, guid, count, ex, completed, cancelled);

            long processed = -1;
            fileEvents.OnProgress(pitemCreator(processed, null, false, false));

            // Failures are reported to a clone so that the shared dispenser's ChunkSize can be
            // compared before and after.
            IChunkDispenser localDispenser = dispenser.Clone();    

            Exception exception = null;
            for (var i = 0; i < 10; i++)
            {
                exception = null;
                try
                {
                    List<ServerFileEntry> items = new List<ServerFileEntry>();
                    string serverDirectory = UploadPacket(chunk, exception =>
                      {
                          // If ChunkSize changed, the packets are re-added to the chunk builder to
                          // be packed again at the new size, this chunk is disposed and the upload
                          // breaks. A warning exception is rethrown to the retry loop, and any
                          // other error lets the upload continue.
                          int oldSize = dispenser.ChunkSize;
                          localDispenser.ChunkFailed();
                          if (dispenser.ChunkSize != oldSize)
                          {
                              operation.Info("Re-building and Re-uploading packet");
                              foreach (Packet<ServerFileEntry> packet in chunk.Packets)
                              {
                                  chunkBuilder.AddFile(packet.Info, packet.Content);
                              }
                              chunk.Dispose();
                              return WebExecutor.ContinueActions.Break;
                          }

                          if (exception is RestransferWarningException)
                          {
                              throw exception;
                          }

                          return WebExecutor.ContinueActions.Continue;
                      });

                    items.AddRange(chunk.Packets.Select(item => item.Info));

                    // An empty directory skips protection, leaving processed at -1 so the final
                    // item still shows the uploading phase.
                    if (!string.IsNullOrEmpty(serverDirectory))
                    {
                        processed = 0;
                        fileEvents.OnProgress(pitemCreator(processed, null, false, false));
                        processed = ProtectFiles(items.ToArray(), serverDirectory, pitemCreator);
                    }
                    break;
                }
                catch (RestransferWarningException ex)
                {
                    // Logs 10 - i, which counts the attempts left including the current one.
                    operation.Debug("Restransfer warning exception occured. Will retry {0} time(s).", 10 - i);
                    exception = ex;


                }
                catch (OperationCanceledException)
                {
                    operation.Info("Uploading packets {0} cancelled", guid);
                    break;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    break;
                }
            }

            // The final item carries the last exception, which is null after success or
            // cancellation, together with the user-cancel state.
            fileEvents.OnProgress(pitemCreator(processed, exception, true, executorFactory.UserCancel.IsCancellationRequested));

        }
    }

    /// <summary>
    /// Dispatcher loop. It takes chunks from the builder and submits each upload to the task
    /// executor under a fresh guid. It stops when GetChunk returns null or cancellation is
    /// requested.
    /// </summary>
    private void UploadPacketsLongTask()
    {
        CultureKeeper.ApplyCulture();
        using (Operation operation = this.Operation("Long running packet upload task"))
        {
            while (true)
            {
                if (executorFactory.IsCancellationRequested)
                {
                    operation.Info("Cancelled");
                    executorFactory.ThrowIfCancellationRequested();
                    break;
                }

                Chunk<ServerFileEntry> chunk = chunkBuilder.GetChunk();

                if (chunk == null)
                {
                    break;
                }

                // Identifies this pack in its progress items, used when the chunk holds more than
                // one file.
                string guid = Guid.NewGuid().ToString();
                taskExecutor.Run(() =>
                {
                    // The culture is applied again inside the submitted work because the executor
                    // may run it on another thread.
                    CultureKeeper.ApplyCulture();
                    UploadPackets(guid, chunk);
                });
            }

            // Reached when GetChunk returns null; it throws only if cancellation was requested in
            // the meantime.
            executorFactory.ThrowIfCancellationRequested();
        }
    }
}
