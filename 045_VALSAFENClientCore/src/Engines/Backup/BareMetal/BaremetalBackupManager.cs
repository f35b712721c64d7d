using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;
using Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using ErrorEventArgs = Ixvetor.SlimPlatform.Wrapper.Shared.Events.ErrorEventArgs;

namespace VALSAFEN.Client.Core.Engines.Backup.BareMetal
{
    /// <summary>
    /// Runs a session's bare-metal backup on the imaging engine's host (001's wrapper program in Wcf mode) over 002's
    /// backup contract: the account's volumes go to the destination, the engine's data catalog, full when the request
    /// forces it. No code names who starts the host, so when none answers the wrapper beside the program is started
    /// and connected to. The engine's messages are logged and raised on the session's bus, its progress goes there as
    /// BaremetalBackupProgressEvent (which BaremetalBackupStatistics follows); an engine failure ends the run with the
    /// engine's message.
    /// </summary>
    public class BaremetalBackupManager : Logged, IBaremetalBackupManager, IBaremetalServiceCallback
    {
        private const string HostProgram = "Ixvetor.SlimPlatform.Wrapper.exe";
        private static readonly TimeSpan HostStartTimeout = TimeSpan.FromSeconds(60);
        private readonly IBackupSession _session;
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
        private ResultStatus _status;
        private string _error;
        private int _progress;

        public BaremetalBackupManager(IBackupSession session)
        {
            _session = session;
        }

        public void RunBackup(BareMetalStorageUnit storageUnit)
        {
            var settings = storageUnit.Settings ?? throw new InvalidOperationException("The account has no bare-metal settings");
            ((IBaremetalBackupStatistics)_session.Statistics).SkipUploadToCloud = settings.SkipUploadToCloud;
            var command = new JalleroCommandBackup
            {
                DataCatalogPath = settings.DestinationPath,
                Credentials = new JalleroCredentials
                {
                    Login = settings.DestinationPathUserName,
                    Password = StringEncryption.Decrypt(settings.DestinationPathPasswordEncrypted, null)
                },
                Volumes = settings.SourceVolumes.Select(volume => volume.ToString()).ToArray(),
                IsFullBackup = _session.ScheduleType == ScheduleTypes.Forced
            };
            Log.Info("{0}: volumes {1} to {2}, full {3}", Resources.RunningBaremetalBackup, string.Join(",", command.Volumes), command.DataCatalogPath, command.IsFullBackup);
            _session.Bus.Event<Info>().Raise(Resources.RunningBaremetalBackup);

            using (var client = new BaremetalBackupClient(this))
            {
                client.PipeConnectionLost += (s, e) => Completed(ResultStatus.Error, "The connection to the engine host was lost");
                Connect(client);
                client.SubscribeCallback(new SubscribeCallbackRequest());
                client.StartBackup(command);
                var stopped = false;
                while (!_completed.Wait(1000))
                {
                    if (!stopped && _session.SessionCancellation.IsCanceled())
                    {
                        client.Stop();
                        stopped = true;
                    }
                }
            }

            if (_status == ResultStatus.Cancelled)
                throw new OperationCanceledException();
            if (_status != ResultStatus.Success && _status != ResultStatus.Warning)
            {
                _session.Bus.Event<Error>().Raise(Resources.RunningBaremetalBackupError + ": " + _error);
                throw new InvalidOperationException(Resources.BareMetal_backup_failed + ": " + _error);
            }
            _session.Bus.Event<Info>().Raise(Resources.RunningBaremetalBackupCompleted);
        }

        /// <summary>
        /// No engine update is served here: the engine is the stand-in built with the program.
        /// </summary>
        public void UpdateEngine()
        {
            throw new NotSupportedException();
        }

        private void Connect(IBaremetalClientCommon client)
        {
            try
            {
                client.Connect();
                return;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is SocketException)
            {
                Log.Info("No engine host at {0} ({1}): starting {2}", URLs.BaremetalBackupUrl, ex.Message, HostProgram);
            }
            Process.Start(new ProcessStartInfo(Path.Combine(ApplicationSettings.ApplicationFolder, HostProgram), "Wcf")
            {
                UseShellExecute = false,
                WorkingDirectory = ApplicationSettings.ApplicationFolder
            })?.Dispose();
            var until = DateTime.Now + HostStartTimeout;
            while (true)
            {
                Thread.Sleep(1000);
                try
                {
                    client.Connect();
                    return;
                }
                catch (Exception ex) when ((ex is CommunicationException || ex is SocketException) && DateTime.Now < until)
                {
                }
            }
        }

        private void Completed(ResultStatus status, string error)
        {
            _status = status;
            _error = _error ?? error;
            _completed.Set();
        }

        public void JobStarted(CommonEventArgs startedArgs)
        {
            Log.Info("Engine job {0} started", startedArgs.Id);
        }

        public void JobProgress(ProgressEventArgs progressArgs)
        {
            _progress = progressArgs.ProgressMax > 0 ? (int)(progressArgs.Progress * 100 / progressArgs.ProgressMax) : 0;
            Log.Info("Engine job {0}: {1}%", progressArgs.Id, _progress);
            _session.Bus.Event<BaremetalBackupProgressEvent>().Raise(new BaremetalBackupProgress { Progress = _progress });
        }

        public void JobCompleted(CompleteEventArgs completedArgs)
        {
            Log.Info("Engine job {0} completed: {1}", completedArgs.Id, completedArgs.Status);
            _session.Bus.Event<BaremetalBackupProgressEvent>().Raise(new BaremetalBackupProgress { Progress = _progress, IsCompleted = true });
            Completed(completedArgs.Status, null);
        }

        public void JobEvents(MessageEventArgs eventsArgs)
        {
            Log.Info("Engine job {0}: {1}", eventsArgs.Id, eventsArgs.Message);
            _session.Bus.Event<Info>().Raise(eventsArgs.Message);
        }

        public void JobError(ErrorEventArgs errorArgs)
        {
            Log.Error("Engine job {0}: error {1}, {2}", errorArgs.Id, errorArgs.Code, errorArgs.Message);
            _error = errorArgs.Message;
        }

        public void KeepAlive()
        {
        }
    }
}
