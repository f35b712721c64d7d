/*
 * Runs an online backup job. The public overloads first store backup settings for the identity,
 * built from directory, file and exclusion lists or from a ready creator, then hand over to the
 * base run, which starts the job through StartJob and waits for it. StartJob sends the calling
 * process name and the current Windows user name along with the identity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Tools.Creators;

namespace VALSAFEN.SDK.Tools.Runners
{
    public class OnlineBackupJobRunner : JobRunnerBase<OnlineBackupJobSessionContract, IdentityContract>
    {
        public OnlineBackupJobRunner(
            INorvolorClient client,
            System.Action<OnlineBackupJobSessionContract> onStarted = null,
            System.Action<OnlineBackupJobSessionContract> onProgress = null,
            System.Action<JobEventsContract> onEvents = null,
            System.Action<OnlineBackupJobSessionContract> onCompleted = null)
            : base(client, onStarted, onProgress, onEvents, onCompleted) {}

        public void Run(IdentityContract identity, IReadOnlyCollection<string> directories
            , IReadOnlyCollection<string> files, IReadOnlyCollection<string> exclusions, TimeSpan waitingTimeout)
        {
            if (identity == null) throw new ArgumentNullException(nameof(identity));

            var onlineBackupSettingsContractCreator = new OnlineBackupSettingsContractCreator();
            // Null lists are skipped, so passing null for all three stores settings built from an
            // empty creator.
            if (directories != null) onlineBackupSettingsContractCreator.AddDirs(directories);
            if (files != null) onlineBackupSettingsContractCreator.AddFiles(files);
            if (exclusions != null) onlineBackupSettingsContractCreator.Exclude(exclusions);

            Run(identity, onlineBackupSettingsContractCreator, waitingTimeout);
        }

        public void Run(IdentityContract identity, OnlineBackupSettingsContractCreator creator, TimeSpan waitingTimeout)
        {
            if (identity == null) throw new ArgumentNullException(nameof(identity));
            if (creator == null) throw new ArgumentNullException(nameof(creator));

            // Settings are stored first, so they are in place before the run request is sent.
            Client.SetOnlineBackupSettings(new SetOnlineBackupSettingsRequest
            {
                Identity = identity,
                Settings = creator.Create()
            });

            // Resolves to the base Run with a default token, which never cancels, so the checks in
            // StartJob do not throw on this path.
            Run(identity, waitingTimeout);
        }

        protected override JobSessionContract StartJob(IdentityContract startJobArgs, CancellationToken cancel)
        {
            // Checked before, between and after the slow steps; the last check throws after the
            // run request was sent, and the returned session is then discarded.
            cancel.ThrowIfCancellationRequested();

            var callingProcessName = Process.GetCurrentProcess().ProcessName;
            string windowsUserName;
            using (var userIdentity = WindowsIdentity.GetCurrent())
                windowsUserName = userIdentity.Name;

            cancel.ThrowIfCancellationRequested();

            var session = Client.RunOnlineBackupJob(new RunOnlineBackupJobRequest
            {
                Identity = startJobArgs,
                CallingProcessName = callingProcessName,
                WindowsUser = windowsUserName
            });

            cancel.ThrowIfCancellationRequested();

            return session;
        }
    }
}
