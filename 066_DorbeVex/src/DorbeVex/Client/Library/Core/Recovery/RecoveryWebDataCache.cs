/*
 * Fetches and caches the server's recovery metadata records, keyed by file-id-and-delta-id
 * strings, for the data units being restored. Reset clears the cache and asks the server in one
 * batch for every version to recover: all versions or only current ones, as the recovery context
 * says. Get serves from that cache, re-runs Reset once more than 23 hours have passed since the
 * last successful Reset, and fetches single misses directly. All server calls go through
 * GetRecoveryRecordsFromWeb, which honours stop and cancellation requests and renews auth tokens;
 * on a lost connection it waits for reconnection and retries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceModel;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.Core.Recovery
{
    using Recovery = VALSAFEN.Contracts.BackupServer.RDSS.Recovery;
    using Resources = VALSAFEN.Client.Core.Properties.Resources;
    using RecoveryException = VALSAFEN.Client.Core.Recovery.RecoveryException;

    public class RecoveryWebDataCache : Operations.Logger.Logged
    {
        /// <summary>
        /// Data units being recovered, keyed by their Path(); Reset builds its request batch from
        /// these, and Forget removes from them.
        /// </summary>
        private readonly Dictionary<string, DataUnit> _datas;
        /// <summary>
        /// Age limit for the cache: Get calls Reset when more than 23 hours have passed since the
        /// last successful Reset.
        /// </summary>
        private readonly TimeSpan _expireTimeout = new TimeSpan(23, 0, 0);
        /// <summary>
        /// Server records keyed by Recovery.FileIdAndDeltaId; filled only by Reset, never by the
        /// single-record fetches in Get.
        /// </summary>
        private readonly Dictionary<string, Recovery> cache = new Dictionary<string, Recovery>();
        /// <summary>
        /// Restarted only when Reset completes; before the first Reset it has never started, so
        /// Elapsed stays zero and Get never expires the cache.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();//for expire caching
        private readonly IRecoveryProcessor recoveryProcessor;
        private readonly IWebBinding binding;

        #region Ctors
        public RecoveryWebDataCache(IRecoveryProcessor recoveryProcessor, IReadOnlyCollection<DataUnit> recoveries, IWebBinding binding = null)
        {
            this.recoveryProcessor = Guard.AgainstNull(recoveryProcessor, "recoveryProcessor");
            Guard.AgainstNull(recoveries, "recoveries");

            // ToDictionary throws ArgumentException if two data units share the same Path(), so
            // paths must be unique.
            _datas = recoveries.ToDictionary(c => c.Path(), c => c);
            // A null binding argument falls back to the shared WS.Binding; the guard below checks
            // the resolved value, which is null only when both are.
            this.binding = binding ?? WS.Binding;
            Guard.AgainstNull(WebBinding, "WebBinding");
        }
        #endregion Ctors

        #region Recovery Properties
        /// <summary>
        /// Read through the processor's session on each access, so it reflects the context's
        /// current RecoverAllVersion flag.
        /// </summary>
        public bool RecoverAllVersions { get { return RecoveryProcessor.RecoverySession.RecoveryContext.RecoverAllVersion; } }

        public IRecoveryProcessor RecoveryProcessor { get { return recoveryProcessor; } }

        public IWebBinding WebBinding
        {
            get { return binding; }
        }

        /// <summary>
        /// Re-read from the session on every access rather than captured once, like the stop check
        /// below.
        /// </summary>
        private System.Threading.CancellationToken cancellation { get { return RecoveryProcessor.RecoverySession.Cancellation; } }
        private bool isStop()
        {
            return RecoveryProcessor.IsStop();
        }
        #endregion Recovery Properties

        #region Public Methods

        public bool IsEmpty { get { return cache.Count == 0; } }
        public void Clear() { cache.Clear(); }

        /// <summary>
        /// Reset the cache to refetch Metadata from the backupserver RDSS service for every file when Exec recovery 
        /// operation begins
        /// </summary>
        public void Reset()
        {
            // Cleared first, so if the fetch fails the cache stays empty rather than holding stale
            // records.
            cache.Clear();

            try
            {
                RecoveryProcessor.OnOperation(Resources.RetrievingRecoveryInfo);
                Log.Info("Fetching Recovery data from Web ...");

                // Example: two units holding three versions and one version give four ids when all
                // versions are recovered, and two otherwise.
                var vs = VersionsToRetrieve().Select(c => c.FileIDAndDeltaID).ToArray();

                // With no versions the server is not called, but the stopwatch is still restarted.
                if (vs.Any())
                {
                    var recArray = GetRecoveryRecordsFromWeb(vs);
                    foreach (Recovery rec in recArray)
                    {
                        // Indexer assignment lets a repeated id overwrite the earlier record
                        // instead of throwing.
                        cache[rec.FileIdAndDeltaId] = rec;
                    }
                }
                // A stop or cancellation yields an empty batch and also reaches this line, leaving
                // an empty cache marked as fresh.
                _stopwatch.Restart();
            }
            catch (RecoveryException ex)
            {
                // Only RecoveryException is handled here: it is logged, shown through OnError and
                // rethrown. Other exceptions pass through untouched and leave the stopwatch as it
                // was.
                Log.Error(ex);
                RecoveryProcessor.OnError(ex.Message);
                throw;
            }

        }

        private IReadOnlyCollection<DataUnitVersion> VersionsToRetrieve()
        {
            // SelectMany flattens every version of every unit; the other branch takes one
            // CurrentVersion per unit.
            return RecoverAllVersions
                       ? _datas.Values.SelectMany(c => c.Versions()).ToArray()
                       : _datas.Values.Select(c => c.CurrentVersion).ToArray();
        }

        public void Forget(DataUnit dataUnit)
        {
            // Removing the unit only shrinks the next Reset batch; records already cached for it
            // stay until the cache is cleared. A path that is not present is ignored.
            string key = dataUnit.Path();
            if (_datas.ContainsKey(key))
            {
                _datas.Remove(key);
            }
        }

        public IEnumerable<string> GetAllVersionKeys()
        {
            // Returns the dictionary's live key view, so later Clear or Reset calls change what a
            // caller sees.
            return cache.Keys;
        }

        /// <summary>
        /// This method accesses the 'cached' collection and if nothing is found, it calls GetRecoveryRecordFromWeb to get data 
        /// from backup service
        /// </summary>
        /// <param name="version">
        ///  A fileIdAndDeltaId file string that has a structure of this kind:
        ///  {0F2E2C4B-ED51-40F5-BE7C-75F59B8865AA}{1}{83BE2584-500C-4510-8CCF-27470BD0647B}
        /// </param>
        /// <returns>
        /// 
        /// </returns>
        public Recovery Get(string version)
        {
            // Checked on every lookup; an expired cache is rebuilt before the lookup, which calls
            // the server.
            if (_stopwatch.Elapsed > _expireTimeout)
            {
                Reset();
            }

            Recovery recordFound;
            if (!cache.TryGetValue(version, out recordFound))
            {
                // A miss goes to the server for that single id, and the result is returned without
                // being added to the cache, so repeated misses call the server each time.
                recordFound = GetRecoveryRecordFromWeb(version);
            }

            return recordFound;
        }

        /// <summary>
        /// This method calls the web service with a batch of one file name
        /// </summary>
        /// <param name="fileIdAndDeltaId">
        /// A fileIdAndDeltaId file string that has a structure of this kind:
        ///  {0F2E2C4B-ED51-40F5-BE7C-75F59B8865AA}{1}{83BE2584-500C-4510-8CCF-27470BD0647B}
        /// </param>
        /// <returns></returns>
        protected Recovery GetRecoveryRecordFromWeb(string fileIdAndDeltaId)
        {
            //for stateless web service, one version at a time
            //our web service implementation does batch for performance sake
            Recovery[] serverRecoveryInformation = GetRecoveryRecordsFromWeb(new[] { fileIdAndDeltaId });

            // Exactly one record is accepted: more than one, or none, raises
            // FileVersionIsMalformedException.
            if (serverRecoveryInformation.Length > 1)
            {
                throw new FileVersionIsMalformedException(fileIdAndDeltaId + ": more than one file with this version was on the server!");
            }

            // An empty array, which is also what a stop or cancellation produces, ends up here as
            // null and is reported as not found.
            Recovery rec = serverRecoveryInformation.FirstOrDefault();
            if (rec == null)
            {
                throw new FileVersionIsMalformedException(fileIdAndDeltaId + ": the file with this version was not found on the server!");
            }

            return rec;
        }

        protected Recovery[] GetRecoveryRecordsFromWeb(IReadOnlyCollection<string> batch)
        {
            // Loops only to retry after a lost connection has been re-established; every other
            // path returns or throws.
            while (true)
            {
                // A stop or a cancellation request ends the call with an empty array rather than
                // an exception.
                if (isStop())
                {
                    return new Recovery[0];
                }

                var token = cancellation;
                if (token.IsCancellationRequested)
                {
                    return new Recovery[0];
                }

                try
                {
                    // The channel is created anew on each pass, so a retry after reconnection uses
                    // a fresh one.
                    using (var ws = WebBinding.Init<IUtilities>(3))
                    {
                        token = cancellation;

                        // Cancelling the token aborts the channel so that a blocked call returns.
                        // The registration is disposed before the channel because the using blocks
                        // nest that way.
                        using (token.Register(ws.Abort))
                        {
                            string error = string.Empty;
                            // Sent with the request as local time, in a 12-hour month/day/year
                            // format with AM/PM.
                            string timeofRequest = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");

                            var arrayOfString = new ArrayOfString();
                            arrayOfString.AddRange(batch);

                            // Built from the session's account. CallWithTokenRenew gets the same
                            // provider, and the lambda reads Login and AuthToken from it each time
                            // it runs.
                            var credProvider = new CredentialsProvider(RecoveryProcessor.RecoverySession.RecoveryContext.Account);

                            var recArray = AuthHelper.CallWithTokenRenew(
                                (c) =>
                                {
                                    // Mono's WCF client cannot send the Begin/End pair through the
                                    // web interceptor (its request formatter fails on the out
                                    // parameter), so the call runs on a task and is waited for alike.
                                    string callError = null;
                                    var webAsyncResult = System.Threading.Tasks.Task.Run(() => ws.Channel.getMetaDataAboutFilesToRecover(
                                        arrayOfString, timeofRequest, credProvider.Login, null, out callError,
                                        credProvider.AuthToken, false, ApplicationSettings.UseDirectDownloadUrl));

                                    // Polls every 500 ms so that a stop request can end the wait;
                                    // the task is then left running and null is returned.
                                    while (!webAsyncResult.IsCompleted)
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        if (isStop())
                                            return null;
                                    };

                                    // GetAwaiter().GetResult() rethrows the call's own exception
                                    // instead of an AggregateException, so the catch below can
                                    // still recognise network failures by type.
                                    var result = webAsyncResult.GetAwaiter().GetResult();
                                    // Copied out of the lambda so the checks after the call can
                                    // see the server's error text.
                                    error = callError;
                                    AuthHelper.ThrowIfInvalidPasswordError(error);
                                    return result;

                                }, credProvider, "GetRecoveryRecordsFromWeb");


                            // The server error is checked before the null result, so a reported
                            // error surfaces with its message.
                            if (!string.IsNullOrEmpty(error))
                            {
                                throw new RecoveryException(string.Format(
                                    Resources.RecoveryHelper_GetRecoveryRecordsFromWeb_Server_response_____0__,
                                    error));
                            }

                            if (recArray == null)
                            {
                                throw new RecoveryException(
                                    Resources.RecoveryHelper_GetRecoveryRecordsFromWeb_Couldn_t_get_recovery_data_from_the_server__Server_returned__null__recovery_records_);
                            }

                            return recArray;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // FaultException derives from CommunicationException but carries a server-side
                    // fault, so it is excluded and rethrown. The RecoveryExceptions thrown above
                    // also fall through to the rethrow.
                    if ((ex is WebException || ex is EndpointNotFoundException || ex is CommunicationException) && !(ex is FaultException))
                    {
                        RecoveryProcessor.OnOperation(Resources.InternetConnectionLost);
                        // Pings the binding's current IUtilities URL; the two handlers let it
                        // switch to whatever URL the binding resolves while it retries.
                        var pc = new PingConnection(WebBinding.Url<IUtilities>());
                        pc.IsNotEstablished += OnConnectionIsNotEstablished;
                        pc.Connecting += OnConnecting;
                        try
                        {
                            // If Establish fails while cancellation is requested, the call ends
                            // with an empty array; any other failure propagates.
                            pc.Establish(cancellation);
                        }
                        catch (Exception)
                        {
                            token = cancellation;
                            if (token.IsCancellationRequested)
                                return new Recovery[0];

                            throw;
                        }
                        finally
                        {
                            // Handlers are detached whichever way Establish ends.
                            pc.IsNotEstablished -= OnConnectionIsNotEstablished;
                            pc.Connecting -= OnConnecting;
                        }
                        // After a successful ping the binding is told the backup server is
                        // reachable again and the status message is restored. The loop then
                        // retries the batch.
                        WebBinding.MarkConnectionToBackupServerAsSuccess();
                        RecoveryProcessor.OnOperation(Resources.RetrievingRecoveryInfo);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
        #endregion Public Methods

        private void OnConnectionIsNotEstablished(object sender, ConnectionIsNotEstablishedArgs e)
        {
            // When the ping cannot connect, null is passed to TryUpdateBackupServerName, and the
            // ping is pointed at the URL the binding then resolves.
            WebBinding.TryUpdateBackupServerName(null);
            e.NewUri = WebBinding.Url<IUtilities>();
        }

        private void OnConnecting(object sender, ConnectingArgs e)
        {
            // Refreshes the target URL whenever the ping raises Connecting, in case the binding's
            // server has changed.
            e.NewUri = WebBinding.Url<IUtilities>();
        }
    }
}
