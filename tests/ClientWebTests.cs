using System;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Web;
using Xunit;

namespace VALSAFEN.Tests
{
    public class ClientWebTests
    {
        private static WebExecutor Executor(CancellationToken cancel, int attempts = 3)
        {
            return new WebExecutor(cancel, attempts, TimeSpan.FromMinutes(1), TimeSpan.FromMilliseconds(10));
        }

        // A call that fails to connect is repeated and its answer returned.
        [Fact]
        public void ExecuteRepeatsAfterConnectionFailure()
        {
            int calls = 0;
            string result = Executor(CancellationToken.None).Execute("http://127.0.0.1/x", null, () =>
            {
                if (++calls < 3)
                    throw new EndpointNotFoundException("down");
                return "ok";
            });
            Assert.Equal("ok", result);
            Assert.Equal(3, calls);
        }

        // Attempts run out: the last failure leaves as it was. A server answer (a fault or any other
        // exception) is never repeated.
        [Fact]
        public void ExecuteStopsAtLimitAndOnServerAnswers()
        {
            int calls = 0;
            Assert.Throws<WebException>(() => Executor(CancellationToken.None, 2).Execute<int>("u", null, () => { calls++; throw new WebException("down"); }));
            Assert.Equal(2, calls);

            calls = 0;
            Assert.Throws<FaultException>(() => Executor(CancellationToken.None).Execute<int>("u", null, () => { calls++; throw new FaultException("refused"); }));
            Assert.Throws<InvalidOperationException>(() => Executor(CancellationToken.None).Execute<int>("u", null, () => { calls++; throw new InvalidOperationException(); }));
            Assert.Equal(2, calls);
        }

        // The callback decides for every failure: Continue repeats, Break returns the default.
        [Fact]
        public void ExecuteAsksCallbackToContinueOrBreak()
        {
            int calls = 0;
            int result = Executor(CancellationToken.None, 5).Execute<int>("u", null, () =>
            {
                calls++;
                throw new InvalidOperationException("warning " + calls);
            }, ex => ex.Message == "warning 2" ? WebExecutor.ContinueActions.Break : WebExecutor.ContinueActions.Continue);
            Assert.Equal(0, result);
            Assert.Equal(2, calls);
        }

        // A cancel while a call runs (the caller aborts the channel) leaves as a cancel, not as the
        // channel's failure, and a cancelled token (converted as Account and the plug-ins do) runs
        // nothing.
        [Fact]
        public void ExecuteEndsOnCancel()
        {
            var cts = new CancellationTokenSource();
            int calls = 0;
            Assert.Throws<OperationCanceledException>(() => Executor(cts.Token).Execute<int>("u", null, () =>
            {
                calls++;
                cts.Cancel();
                throw new CommunicationObjectAbortedException();
            }));
            Assert.Equal(1, calls);

            WebExecutor converted = cts.Token;
            Assert.True(converted.IsCancellationRequested);
            Assert.Throws<OperationCanceledException>(() => converted.Execute("u", null, () => ++calls));
            Assert.Equal(1, calls);
        }

        // A server-token renewal that no SDK client answers ends with the expiry exception instead
        // of blocking its caller for good.
        [Fact]
        public void RenewalOfAServerTokenNoOneAnswersExpires()
        {
            var request = Task.Run(() => WaitingForRenewServerAuthTokenEvent.Request("nobody"));
            Assert.True(((IAsyncResult)request).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(90)));
            Assert.IsType<WaitingForRenewServerAuthTokenExpiredException>(request.Exception.InnerException);
        }
    }
}
