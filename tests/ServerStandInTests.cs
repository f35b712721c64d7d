using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using FileVersion = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileVersion;
using SortDirection = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortDirection;
using SortField = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SortField;
using SystemInfo = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.SystemInfo;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // The server stand-in, reached over the bindings and addresses the client's WebBinding builds.
    public class ServerStandInTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly StandIn _server;

        public ServerStandInTests()
        {
            _server = new StandIn(_folder);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private WebService<IClientService> Accounts()
        {
            return new WebService<IClientService>(_server.BaseUrl + "/WebAPI/ClientService/ClientService.asmx", MessageVersion.Soap12, 30);
        }

        private WebService<T> Backup<T>(string path, MessageVersion version)
        {
            return new WebService<T>("https://" + _server.BackupHost + path, version, 30);
        }

        private GetAccountInfoResult SignIn(string password)
        {
            using (var ws = Accounts())
                return ws.Channel.GetAccountInfo(new GetAccountInfoRequest { UserName = "anna", Password = password });
        }

        [Fact]
        public void TrialAccountSignsInWithItsPasswordOnly()
        {
            using (var ws = Accounts())
                Assert.True(ws.Channel.CreateTrialAccount("Anna", "anna", "pw1", "anna@x", "C", false, null, null, null, null).ResultCode.IsSuccess());

            var good = SignIn("pw1");
            Assert.Equal(GetAccountInfoResultEnum.Success, good.Result);
            Assert.Equal(UserAccountType.Trial, good.AccountInfo.AccountType);
            Assert.Equal(_server.BackupHost, good.AccountInfo.BackupServerName);
            Assert.Equal(GetAccountInfoResultEnum.InvalidUserNameOrPassword, SignIn("wrong").Result);
        }

        [Fact]
        public void CommercialSignUpIsUnpaidUnlessAcceptedAndHoldsNoLicence()
        {
            var request = new CreateAccountRequest { Username = "anna", Password = "pw1", CreditCardNumber = "4111111111111111" };
            using (var ws = Accounts())
            {
                Assert.Equal((int)ResultCode.PaymentFailed, ws.Channel.CreateAccount(request).Result);
                _server.AcceptPayment("anna");
                Assert.Equal((int)ResultCode.Success, ws.Channel.CreateAccount(request).Result);
                var licences = ws.Channel.GetAccountLicenses(new GetAccountLicensesRequest());
                Assert.Empty(licences.ProductLicenses);
            }
            Assert.Equal(UserAccountType.Commercial, SignIn("pw1").AccountInfo.AccountType);
        }

        [Fact]
        public void UploadedFileIsListedRestoredAndDeleted()
        {
            using (var ws = Accounts())
                ws.Channel.CreateTrialAccount("Anna", "anna", "pw1", "anna@x", "C", false, null, null, null, null);
            string token = SignIn("pw1").AccountInfo.AuthenticationToken;
            byte[] content = { 1, 2, 3, 4, 5 };

            UploadFileInfo target;
            using (var ws = Backup<IParamlist>("/RDSS/protect/getparams/wsparamlist1.asmx", MessageVersion.Soap12))
                target = ws.Channel.GetDirectUploadUrl(new GetDirectUploadUrlRequest { UserName = "anna", Token = token, FilesCount = 1 }).Files.Single();
            using (var http = new WebClient())
                http.UploadData(target.UploadUrl, "PUT", content);
            using (var ws = Backup<IProtectSvc>("/RDSS/protect/protect/wsprotect.asmx", MessageVersion.Soap11))
            {
                var result = ws.Channel.Protect(new ProtectRequest
                {
                    UserName = "anna", Token = token, SystemName = "PC",
                    Files = new[] { new ProtectFileInfo { ClientFolderPath = "docs", ClientFileName = "a.txt", ClientFileSize = 5, ServerFileName = target.ServerFileName } }
                });
                Assert.Equal(ProtectFileStatus.Success, result.Files.Single().Status);
            }

            FileVersion version;
            using (var ws = Backup<IBackupDataService>("/FMS/BackupDataService/BackupDataService.asmx", MessageVersion.Soap11))
            {
                int total;
                VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo[] items;
                ws.Channel.GetAccountFilesAndFolders2("anna", null, "PC", "docs", default(SortField), default(SortDirection), 0, 100, out total, out items, token, null);
                FileVersion[] versions;
                ws.Channel.GetFileVersions2("anna", null, items.Single().FileID, out versions, token, null);
                version = versions.Single();
            }
            Recovery recovery;
            using (var ws = Backup<IUtilities>("/RDSS/protect/utilities.asmx", MessageVersion.Soap11))
            {
                string error;
                var input = new ArrayOfString { "FDLIST" + version.FileListID + "?DELT" + version.DeltaDetailsID };
                recovery = ws.Channel.getMetaDataAboutFilesToRecover(input, null, "anna", null, out error, token, false, true).Single();
            }
            var info = recovery.AdditionalInfo[0];
            using (var http = new WebClient())
                Assert.Equal(content, http.DownloadData(recovery.DownLoadPath + "?rand2=" + info.VListPK + "&rand3=" + info.DeltaPK));

            using (var ws = Backup<IClientBackupService>("/FMS/ClientBackupService/ClientBackupService.svc", MessageVersion.Soap11))
            {
                var deleted = ws.Channel.DeleteFiles(new DeleteFilesRequest
                {
                    UserName = "anna", Token = token, SystemName = "PC",
                    DeleteFileByPathItems = new[] { new DeleteFileByPathItem { ClientFolderPath = "docs", ClientFileName = "a.txt" } }
                });
                Assert.Single(deleted.ExistingItems);
            }
            using (var ws = Backup<IBackupDataService>("/FMS/BackupDataService/BackupDataService.asmx", MessageVersion.Soap11))
            {
                SystemInfo[] systems;
                ws.Channel.GetAccountSystems2("anna", null, out systems, token, null);
                Assert.Empty(systems ?? new SystemInfo[0]);
            }
        }
    }
}
