using System;
using System.Collections.Generic;
using System.Reflection;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SdkTests
    {
        // 016: the service's callbacks reach the client through its callback object; nothing
        // listens on this address, and the client does not reconnect.
        private static INorvolorSdkCallback CallbackOf(NorvolorClient client)
        {
            return (INorvolorSdkCallback)typeof(NorvolorClient)
                .GetField("_nestedCallback", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
        }

        // An aggregated listener holds the notices that come before its job id is known, then
        // replays only that job's; the error of a failed queued notice of another job is not kept.
        [Fact]
        public void AggregatedListenerReplaysQueuedNoticesOfItsJobOnly()
        {
            using (var client = new NorvolorClient("net.tcp://127.0.0.1:1/sdk", false))
            {
                var callback = CallbackOf(client);
                var completed = new List<string>();
                using (var listener = client.ListenOnlineBackupJob(completedHandler: s => completed.Add(s.JobId)))
                {
                    callback.JobCompleted(new OnlineBackupJobSessionContract { JobId = "other", State = SessionStateContract.Failed, ErrorMessage = "quota exceeded" });
                    callback.JobCompleted(new OnlineBackupJobSessionContract { JobId = "mine", State = SessionStateContract.Completed });
                    Assert.Empty(completed);
                    Assert.False(listener.WaitForCompletion(TimeSpan.Zero));

                    listener.FilterJobId = "mine";

                    Assert.Equal(new[] { "mine" }, completed);
                    Assert.True(listener.WaitForCompletion(TimeSpan.Zero));
                    Assert.Null(listener.ErrorMessage);

                    callback.JobCompleted(new OnlineBackupJobSessionContract { JobId = "other", State = SessionStateContract.Completed });
                    Assert.Equal(new[] { "mine" }, completed);
                }
            }
        }
    }
}
