using System;
using System.IO;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    public class ClientSignInTests
    {
        // Signs in through the client's web access to the account web services of the stand-in and
        // reads the account info; a wrong password is refused.
        [Fact]
        public void SignInReadsAccountInfoAndRefusesWrongPassword()
        {
            string folder = Path.Combine(Path.GetTempPath(), "signin-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                standIn.CreateAccount("alice", "secret1", "Alice", "alice@example.test", false, true);
                var web = WebAccess.New(standIn.BaseUrl);
                // The form with every host binds each service to its own host.
                var hosts = WebAccess.New(standIn.BaseUrl, standIn.BackupHost, "upload.example", standIn.BaseUrl, null, false).Binding;
                Assert.Equal("http://upload.example/ResTransferServer/Upload.aspx", hosts.UploadUrl);
                Assert.StartsWith(standIn.BaseUrl + "/CM/", hosts.Url<VALSAFEN.Contracts.CentralManagement.ServiceContracts.ICentralManagementService>());

                var account = web.GetAccountInfo(new Credentials { Login = "alice", Password = "secret1" }, new TestAppInfo(), null, CancellationToken.None);

                Assert.Equal("alice", account.Login);
                Assert.True(account.IsTrial);
                Assert.Equal(UserAccountStatus.Active, account.AccountStatus);
                Assert.Equal(standIn.BackupHost, account.BackupServerName);
                Assert.False(string.IsNullOrEmpty(account.AuthToken));

                Assert.Throws<ServerBadResponseException>(() =>
                    web.GetAccountInfo(new Credentials { Login = "alice", Password = "wrong" }, new TestAppInfo(), null, CancellationToken.None));
            }
        }

        private sealed class TestAppInfo : IAppInfo
        {
            public Guid InstallationId { get; set; } = Guid.NewGuid();
            public string InstallationDir { get; set; }
            public int EntityID { get; set; }
            public string ComputerName { get; set; } = "test";
            public string OperatingSystem { get; set; }
            public OsPlatform OsPlatform { get; set; }
            public string OsVersion { get; set; }
            public bool OsIs64Bits { get; set; }
            public string OsServicePack { get; set; }
            public string OsCulture { get; set; }
            public long OsWinProductType { get; set; }
            public long OsWinSuiteMask { get; set; }
            public string ProductName { get; set; }
            public string ProductVersion { get; set; }
            public string ProductBuildType { get; set; }
            public int ProductBuildForEntityId { get; set; }
            public string ClrVersion { get; set; }
            public string PowerShellVersion { get; set; }
        }
    }
}
