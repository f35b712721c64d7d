using System;
using System.Diagnostics;
using System.IO;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;

namespace EvriTro
{
    /// <summary>
    /// Starts the user's live-protect backup: changes reported by the engine's ticks are backed up
    /// by the upload agent ("backupnow &lt;login&gt; liveprotect", the run mode the scheduler names)
    /// once a tick passes without new changes. Written from its caller (Program, IBackupRunner).
    /// </summary>
    public sealed class BackupRunner : Logged, IBackupRunner
    {
        private readonly string _userName;
        private bool _changesPending;

        public BackupRunner(string userName)
        {
            Guard.AgainstNullOrEmpty(userName, nameof(userName));
            _userName = userName;
        }

        public void TickProcessResult(bool processed)
        {
            if (processed)
            {
                _changesPending = true;
                return;
            }

            if (!_changesPending)
                return;

            _changesPending = false;
            try
            {
                StartBackup();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
        }

        private void StartBackup()
        {
            string uploadAgentPath = Path.Combine(ApplicationSettings.ApplicationFolder, "sosuploadagent.exe");
            string arguments = " backupnow " + _userName + " " + BackupScheduler.RunMode.liveprotect;
            Log.Info("Start [{0}]; Arguments = [{1}].", uploadAgentPath, arguments);
            using (Process.Start(new ProcessStartInfo(uploadAgentPath, arguments) { UseShellExecute = false }))
            {
            }
        }
    }
}
