using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.EmailRelay;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Shared;
using Xunit;

namespace VALSAFEN.Tests
{
    public class ContractsTests
    {
        // 032's WebService<T> (SOAP over HTTP, XmlSerializer) reaches a local host of 044's IEmailUtilities.
        [Fact]
        public void WebServiceChannelGetsTheAnswerOfALocalHost()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port + "/EmailUtilities";

            var host = new ServiceHost(typeof(EmailUtilitiesHost));
            var endpoint = host.AddServiceEndpoint(typeof(IEmailUtilities), new BasicHttpBinding(), url);
            // The host speaks XmlSerializer SOAP like the real server (Mono does not apply
            // [XmlSerializerFormat] on its own).
            foreach (var op in endpoint.Contract.Operations)
                op.Behaviors.Add(new XmlSerializerOperationBehavior(op));
            host.Open();
            try
            {
                using (var ws = new WebService<IEmailUtilities>(url, MessageVersion.Soap11, 30))
                {
                    string error;
                    Assert.True(ws.Channel.sendEmail2("to@x", "from@x", "s", "b", false, out error));
                    Assert.Equal("sent to to@x", error);

                    var result = ws.Channel.SendBackupReport(new SendBackupReportRequest { UserName = "anna" });
                    Assert.Equal(ResultCode.InvalidSession, result.Result.ResultCode);
                    Assert.Equal("for anna", result.Result.Message);
                }
            }
            finally
            {
                host.Close();
            }
        }

        // 054's AgentBinding and Urls: the setting points the agent at net.tcp on 127.0.0.1; a call
        // and a callback both cross the duplex channel.
        [Fact]
        public void AgentChannelReachesTheAgentAndItsCallbackComesBack()
        {
            Assert.StartsWith("net.tcp://127.0.0.1:", Urls.UploadAgentUrl);

            var host = new ServiceHost(typeof(AgentHost));
            host.AddServiceEndpoint(typeof(IAgent), AgentBinding.CreateBinding(), Urls.UploadAgentUrl);
            host.Open();
            try
            {
                var monitor = new AgentMonitor();
                var factory = new DuplexChannelFactory<IAgent>(new InstanceContext(monitor), AgentBinding.CreateBinding(),
                    new EndpointAddress(Urls.UploadAgentUrl));
                IAgent agent = factory.CreateChannel();

                Assert.False(agent.IsIdle());
                agent.Connect();
                Assert.True(monitor.StatusReceived.WaitOne(TimeSpan.FromSeconds(20)));
                Assert.Equal(AgentStatus.Paused, monitor.Status);

                // Mono's net.tcp duplex Close waits out its timeout, so the test aborts.
                ((IClientChannel)agent).Abort();
                factory.Abort();
            }
            finally
            {
                host.Close();
            }
        }

        // Success under each of the names the client reads it by; any other code is a failure.
        [Fact]
        public void OnlySuccessCodeIsSuccess()
        {
            Assert.True(new MethodResult { Result = (int)ResultCode.OK }.IsSuccess());
            Assert.Equal(ResultCode.Success, ResultCode.NoError);
            Assert.False(new MethodResult { Result = (int)ResultCode.InvalidSession }.IsSuccess());
            Assert.Equal("Operation succeed.", ResultCode.Succeeded.Description());
        }

        // A backup's kind goes to central management as the event kind of that kind.
        [Fact]
        public void BackupKindsGiveTheirEventKinds()
        {
            Assert.Equal(VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType.ApplianceHyperVBackup,
                VALSAFEN.Client.Core.Tools.BackupTypeExtensions.ToEventBackupType(BackupType.HyperV));
            Assert.Equal(VALSAFEN.Contracts.CentralManagement.DataContracts.EventBackupType.LotusNotes,
                VALSAFEN.Client.Core.Tools.BackupTypeExtensions.ToEventBackupType(BackupType.LotusNotes));
        }

        // Active and Pending count as active at entity level, only Active at account level.
        [Fact]
        public void AccountStatusLevels()
        {
            Assert.True(UserAccountStatus.Pending.IsActiveAtEntityLevel());
            Assert.False(UserAccountStatus.Suspended.IsActiveAtEntityLevel());
            Assert.True(UserAccountStatus.Active.IsActiveAtEntityLevel());
            Assert.True(UserAccountStatus.Active.IsActiveAtAccountLevel());
            Assert.False(UserAccountStatus.Pending.IsActiveAtAccountLevel());
        }

        // Sign-in passes MFA only when it is Ok or not enabled for the account.
        [Fact]
        public void MfaStatePassesOnlyWhenOkOrDisabled()
        {
            Assert.True(MfaAuthStateEnum.Passed.IsSuccess());
            Assert.True(MfaAuthStateEnum.NotUsed.IsSuccess());
            Assert.False(MfaAuthStateEnum.NeedPin.IsSuccess());
            Assert.False(MfaAuthStateEnum.Trusted.IsSuccess());
        }

        // MFA is asked for the executor when there is one, else for the user; a missing user reads as empty.
        [Fact]
        public void MfaAccountFollowsExecutorFirst()
        {
            var info = new TokenAuthInfo(AuthenticationTokenType.BackupUser, "Anna");
            Assert.Equal(MfaAccountType.BackupAccount, info.MfaAccountType);
            Assert.Equal("anna", info.UserNameForMfa);

            info.InputData.ExecutorUser = new UserNameAndType { Name = "Admin", Type = AuthenticationTokenType.ApplicationUser };
            Assert.Equal(MfaAccountType.ApplicationUser, info.MfaAccountType);
            Assert.Equal("admin", info.UserNameForMfa);

            Assert.False(new TokenAuthInfo { User = null }.HasExecutor);
            Assert.Equal("", new TokenAuthInfo { User = null }.UserNameForMfa);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class EmailUtilitiesHost : IEmailUtilities
        {
            public bool sendEmail2(string to, string from, string subject, string body, bool html, out string error)
            {
                error = "sent to " + to;
                return true;
            }

            public SendBackupReportResult SendBackupReport(SendBackupReportRequest request)
            {
                return new SendBackupReportResult
                {
                    Result = new MethodResult { Result = (int)ResultCode.InvalidSession, Message = "for " + request.UserName }
                };
            }

            public bool sendEmail2ForBackupServers(string to, string from, string subject, string body, bool html, out string error)
            {
                throw new NotSupportedException();
            }
        }

        private class AgentHost : IAgent
        {
            public void Connect() { OperationContext.Current.GetCallbackChannel<IAgentMonitor>().StatusChanged(AgentStatus.Paused); }
            public bool IsIdle() { return false; }
            public void Disconnect() { }
            public void NewBackupRequest(Request req) { }
            public void CleanupCache(CleanupCacheRequest req) { }
            public void CancelBackup() { }
            public void CancelBackups(string userName) { }
            public void ResumeBackup() { }
            public void PauseBackup() { }
            public FileGroup[] GetFailedFiles() { return null; }
            public bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request) { return false; }
            public void ReloadThrottlingSettings() { }
            public AgentStatus GetStatus() { return AgentStatus.Idle; }
            public void SoftRestart(Request scheduleRequest) { }
            public void ReloadSchedulingSettings() { }
            public void PauseBackupQueue(long autoResumeTimeMs) { }
            public void ResumeBackupQueue() { }
            public IReadOnlyCollection<Request> GetQueue() { return null; }
            public void PullRemotePolicies() { }
        }

        [CallbackBehavior(UseSynchronizationContext = false)]
        private class AgentMonitor : IAgentMonitor
        {
            public readonly AutoResetEvent StatusReceived = new AutoResetEvent(false);
            public AgentStatus Status;

            public void StatusChanged(AgentStatus status) { Status = status; StatusReceived.Set(); }
            public void BackupSessionStarted(BackupType type, string username) { }
            public void BackupSessionRunning(BackupType type, string username) { }
            public AfterCompleteActions BackupSessionCompleted(BackupType type, string username, string error) { return default(AfterCompleteActions); }
            public void FileStarted(string file, long fileSize, FileStatus fileStatus) { }
            public void BytesProcessed(long chunkSize) { }
            public void BytesUploaded(long chunkSize) { }
            public void Uploaded(string filePath, long fileSize) { }
            public void FileFailed(string filePath, long fileSize) { }
            public void FileStatus(string file, FileStatus status) { }
            public void UnchangedFiles(long filesCount, long filesSize) { }
            public void SetBackupSummary(BackupSummary summary) { }
            public void Notify(MessageType messageType, string message) { }
            public void Ping(BackupStateCounters statistics) { }
            public void UploadedFileFailed(long size) { }
            public void SetBytesToProcess(long size) { }
            public void DatabaseUploaded(string name) { }
            public void FileProcessed(string name, long size) { }
            public void DatabaseUnavailable(string dbName) { }
            public void NotifyBackupStateChanged(BackupStateCounters statistics) { }
            public void NotifyInstantSpeedChanged(long avgSpeedPerSecond) { }
            public void BackupQueuePaused() { }
            public void BackupQueueResumed() { }
        }
    }
}
