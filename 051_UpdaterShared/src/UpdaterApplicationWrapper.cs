/*
 * Runs the updater copy as a hidden child process. Each call writes an UpdaterUpdateCommand XML
 * file, starts the updater with the command name and the quoted file path, and reads its output
 * line by line. Progress lines become UpdateProgress events; for HasUpdate, a "HasUpdate:" line
 * yields the version found. The command file is deleted when the call ends. Dispose deletes the
 * updater copy, killing a still-running process once a minute has passed.
 */
using VALSAFEN.Client.Core.Settings;
using Operations;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using System;

using System.Diagnostics;

using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Updater.Shared
{
    public class UpdaterApplicationWrapper : Logged, IUpdateChannelEngine
    {
        readonly string _updaterPath;

        /// <summary>
        /// The most recent process started, kept so Dispose can kill it and release its handle.
        /// </summary>
        Process _updaterProcess;

        public UpdaterApplicationWrapper(Uri baseUri, string productName, string updaterPath)
        {
            this._updaterPath = updaterPath;
            BaseUri = baseUri;
            ProductName = productName;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The loop has no limit: it retries every 100 ms until the delete succeeds. After
                // one minute it first kills the process if that is still running. A file that is
                // already gone does not make File.Delete throw, so the loop ends at once.
                var completed = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        if (completed.Elapsed > TimeSpan.FromMinutes(1) && this._updaterProcess?.HasExited == false)
                        {
                            this._updaterProcess.Kill();
                        }

                        File.Delete(this._updaterPath);
                        break;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100);
                    }
                }
                this._updaterProcess?.Close();
            }
        }

        public event EventHandler UpdateCompleted;

        public event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        public Uri BaseUri { get; }

        public string ProductName { get; }

        public void CheckAndStartUpdateProcess(Version installedClientVersion, Version installedProductVersion, string accountName, int entityId,
            string buildType, Version targetVersion, CancellationToken cancel)
        {
            using (var operation = this.Operation("CheckAndStartUpdateProcess: " + ProductName))
            {
                // A null target version converts to a null XmlVersion, so the element is left out
                // of the file. UpdateType is not set for this command.
                string commandFilePath = new UpdaterUpdateCommand
                {
                    AccountName = accountName,
                    BaseUri = (XmlUri)BaseUri,
                    BuildType = buildType,
                    EntityId = entityId,
                    InstalledClientVersion = (XmlVersion)installedClientVersion,
                    InstalledProductVersion = (XmlVersion)installedProductVersion,
                    ProductName = ProductName,
                    AppPath = AppDomain.CurrentDomain.BaseDirectory,
                    TargetVersion = (XmlVersion)targetVersion,
                    LogsFolder = ApplicationSettings.LogsFolder,
                    LogLevel = ApplicationSettings.LogLevelE.ToString()
                }.Write();
                try
                {
                    // The argument looks like CheckAndUpdate "<temp>\Updater\<guid>.xml"; the
                    // quotes keep a path containing spaces as one argument. Wait blocks until the
                    // process has exited or been killed, and wraps any failure in an
                    // AggregateException.
                    StartUpdater($"{UpdaterCommands.CheckAndUpdate} \"{commandFilePath}\"", outputLine =>
                    {
                        if (!string.IsNullOrWhiteSpace(outputLine))
                        {
                            operation.Debug(outputLine);
                        }

                        // Checking for subscribers first skips parsing when nobody listens for
                        // progress.
                        if (this.UpdateProgress != null && UpdateProgressEventArgs.TryGetProgress(outputLine, out var eventArgs))
                        {
                            this.UpdateProgress?.Invoke(this, eventArgs);
                        }
                    },
                        errorLine =>
                        {
                        }, cancel).Wait();
                    // Reached once the process has ended, including when a cancellation after
                    // start killed it: the task still completes normally in that case. A token
                    // already cancelled before the task runs makes Wait throw instead.
                    this.UpdateCompleted?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    operation.Error(e);
                    throw;
                }
                finally
                {
                    // The command file is removed whether the run succeeded or failed.
                    File.Delete(commandFilePath);
                }
            }
        }

        public Version FindUpdate(Version installedClientVersion, Version installedProductVersion, string accountName, int entityId, string buildType,
            UpdateTypes? updateType)
        {
            using (var operation = this.Operation("HasUpdate: " + ProductName))
            {
                string commandFilePath = new UpdaterUpdateCommand
                {
                    AccountName = accountName,
                    BaseUri = (XmlUri)BaseUri,
                    BuildType = buildType,
                    EntityId = entityId,
                    InstalledClientVersion = (XmlVersion)installedClientVersion,
                    InstalledProductVersion = (XmlVersion)installedProductVersion,
                    ProductName = ProductName,
                    AppPath = AppDomain.CurrentDomain.BaseDirectory,
                    UpdateType = updateType == null ? string.Empty : updateType.ToString(),
                    LogsFolder = ApplicationSettings.LogsFolder,
                    LogLevel = ApplicationSettings.LogLevelE.ToString()
                }.Write();
                try
                {
                    Version version = null;
                    // This check passes CancellationToken.None, so it runs until the updater ends
                    // or reports completion.
                    StartUpdater($"{UpdaterCommands.HasUpdate} \"{commandFilePath}\"", outputLine =>
                        {
                            if (!string.IsNullOrEmpty(outputLine?.Trim()))
                            {
                                operation.Debug(outputLine);
                            }

                            if (this.UpdateProgress != null && UpdateProgressEventArgs.TryGetProgress(outputLine, out var args))
                            {
                                this.UpdateProgress?.Invoke(this, args);
                            }
                            else if (outputLine != null && outputLine.StartsWith("HasUpdate:"))
                            {
                                if (outputLine != "HasUpdate:" + false)
                                {
                                    version = Version.Parse(outputLine.Split(':')[1]);
                                }
                            }
                        },
                        errorLine =>
                        {
                        }, CancellationToken.None).Wait();
                    // Null means the updater reported no update or never printed a result line.
                    return version;
                }
                catch (Exception e)
                {
                    operation.Error(e);
                    throw;
                }
                finally
                {
                    File.Delete(commandFilePath);
                }
            }
        }

        /// <summary>
        /// Starts the updater on a background task with no window, redirected streams and UTF-8
        /// output, using the updater's own folder as working directory. Output handlers are
        /// attached before Start so that no early lines are missed. The task finishes when the
        /// process exits, or when it is killed because the completion marker arrived or the token
        /// was cancelled.
        /// </summary>
        private async Task StartUpdater(string commandLine, Action<string> outputDataReceived, Action<string> errorDataReceived,
            CancellationToken cancel)
        {
            var workingDirectory = Path.GetDirectoryName(_updaterPath);
            var process = new Process
            {
                StartInfo =
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    ErrorDialog = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    WorkingDirectory = workingDirectory,
                    FileName = this._updaterPath
                },
                EnableRaisingEvents = true
            };

            process.StartInfo.Arguments = commandLine;
            await Task.Factory.StartNew(() =>
            {
                if (outputDataReceived != null)
                {
                    process.OutputDataReceived += (sender, args) =>
                    {
                        outputDataReceived(args.Data);
                        // Seeing the completion marker kills the process at once, so WaitForExit
                        // returns without waiting for the updater to end by itself.
                        if (args.Data == "Updater:Completed" && !process.HasExited)
                        {
                            process.Kill();
                        }
                    };
                }

                if (errorDataReceived != null)
                {
                    process.ErrorDataReceived += (sender, args) => errorDataReceived(args.Data);
                }

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Stored only after Start, so Dispose never tries to kill a process that has not
                // started.
                this._updaterProcess = process;

                // The cancellation registration lasts only until the process exits.
                using (cancel.Register(() => process.Kill()))
                {
                    // The parameterless WaitForExit also waits until the redirected output has
                    // been read to the end, so every output callback has run before the task
                    // completes.
                    process.WaitForExit();
                }
            }, cancel);
        }
    }
}
