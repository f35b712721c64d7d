/*
 * Runs a scripted restore through the SDK. It builds a single recovery item from the command,
 * preferring a folder over a file. It refreshes recovery info for the identity, then starts the
 * recovery job. Both job runners send their events to the same events list. A separate override
 * turns a recovery session's failure count into an extra event message.
 */
using System;
using System.Text;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.RemoteControl.XmlCommands;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Tools.Runners;

namespace DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors
{
    public class RecoveryXmlCommandExecutor : SdkXmlCommandExecutorBase<RecoveryXmlCommand>
    {
        public RecoveryXmlCommandExecutor()
        {
        }


        /// <summary>
        /// Order matters: recovery info is refreshed before the recovery job starts, and each run
        /// gets the full timeout, so the total wait can reach twice that value. Reaching the
        /// Success return means neither run threw.
        /// </summary>
        protected override ExitCodes ExecuteWithSdk(INorvolorClient client, IdentityContract identity, EventsList eventsList, RecoveryXmlCommand command)
        {
            // GetItem runs before any runner is built, so a command without a folder or file fails
            // before any job is started.
            using (Operation())
            {
                var item = GetItem(command);

                var refreshJobRunner = new RefreshRecoveryInfoJobRunner(
                    client,
                    (evt) => eventsList.StartedHandler(evt),
                    (evt) => eventsList.ProgressHandler(evt),
                    eventsList.EventsHandler,
                    (evt) => eventsList.CompletedHandler(evt)
                );

                var jobRunner = new RecoveryJobRunner(
                    client,
                    (evt) => eventsList.StartedHandler(evt),
                    (evt) => eventsList.ProgressHandler(evt),
                    eventsList.EventsHandler,
                    (evt) => eventsList.CompletedHandler(evt)
                );

                // A WaitingTimeoutSec of 300 gives five minutes for each of the two Run calls.
                var timeout = TimeSpan.FromSeconds(command.WaitingTimeoutSec);
                refreshJobRunner.Run(identity, timeout);

                // The conflict-resolution value is cast by number, so the two enums must keep
                // matching values. DestinationPath must be Base64 of UTF-8 text, otherwise
                // Convert.FromBase64String throws a FormatException.
                var request = new RunRecoveryJobRequest
                              {
                                  ConflictResolution = (ConflictResolutionContract)command.ConflictResolutionType,
                                  Identity = identity,
                                  IncludePath = command.IncludePath,
                                  RestoreDestination = Encoding.UTF8.GetString(Convert.FromBase64String(command.DestinationPath)),
                                  Items = new[] { item }
                              };

                jobRunner.Run(request, timeout);

                return ExitCodes.Success;
            }
        }

        /// <summary>
        /// Returns true only for a recovery session whose failed count is above zero; 3 failures
        /// give "Recovery was finished with 3 errors." A null Progress makes the comparison false.
        /// </summary>
        protected override bool TryToGetAdditionalEvent(JobSessionContract jobSessionContract, out string eventMessage)
        {
            eventMessage = null;
            if (jobSessionContract is RecoveryJobSessionContract session)
            {
                if (session.Progress?.Failed.Count > 0)
                {
                    eventMessage = $"Recovery was finished with {session.Progress.Failed.Count} errors.";
                }
            }

            return !String.IsNullOrEmpty(eventMessage);
        }

        /// <summary>
        /// If both FolderToRestore and FileToRestore are set, only the folder is restored. If
        /// neither is set, it throws.
        /// </summary>
        private RecoveryItemContract GetItem(RecoveryXmlCommand e)
        {
            if (!string.IsNullOrEmpty(e.FolderToRestore))
            {
                return new RecoveryDirectoryContract
                {
                    Path = e.FolderToRestore
                };
            }

            if (!string.IsNullOrEmpty(e.FileToRestore))
            {
                return new RecoveryFileContract
                {
                    Path = e.FileToRestore
                };
            }

            throw new VALSAFENException("Restore command doesn't contain any items.");
        }
    }
}
