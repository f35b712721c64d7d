using System;
using System.IO;
using VALSAFEN.Client.Core.Settings;
using Xunit;

namespace VALSAFEN.Tests
{
    public class ApplicationSettingsTests
    {
        // 045: the programs' settings come from the appSettings of their config file (here the
        // test assembly's app.config), which points the servers at the stand-in on 127.0.0.1.
        [Fact]
        public void SettingsAreReadFromTheConfigFile()
        {
            Assert.Equal("http://127.0.0.1:8780", ApplicationSettings.UrlInfiniscale);
            Assert.Equal("http://127.0.0.1:8780", ApplicationSettings.UrlCentralManagement);
            Assert.Equal("http://127.0.0.1:8780", ApplicationSettings.UrlEmailRelay);
            Assert.Equal(250, ApplicationSettings.RecoveryBatchSize);
            Assert.True(ApplicationSettings.TrialAccountCreation);
            Assert.Equal(Operations.Logger.LogLevel.Debug, ApplicationSettings.LogLevelE);
            Assert.Equal(Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "logs"), ApplicationSettings.LogsFolder);
            Assert.DoesNotContain("%", ApplicationSettings.CommonApplicationDataFolder);
            Assert.Equal(ApplicationSettings.AppConfig.FilePath, AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        }

        // Keys the file leaves out give the defaults: no thread limit, no storage override.
        [Fact]
        public void MissingKeysGiveTheDefaults()
        {
            Assert.Null(ApplicationSettings.BackupThreadsLimit);
            Assert.Null(ApplicationSettings.OverrideStorageType);
            Assert.Null(ApplicationSettings.UrlSsoHost);
            Assert.Contains("pdf", ApplicationSettings.DocumentExtensions);
            Assert.True(ApplicationSettings.EnableVssForImageStream);
        }

        // Extensions in a list match with or without their dot and in any case.
        [Fact]
        public void ExtensionListsMatchWithoutRegardToDotOrCase()
        {
            Assert.False(ApplicationSettings.CanStreamRecoverExtension(".ZIP"));
            Assert.False(ApplicationSettings.CanStreamRecoverExtension("7z"));
            Assert.True(ApplicationSettings.CanStreamRecoverExtension(".docx"));
            Assert.True(ApplicationSettings.CanStreamRecoverExtension(string.Empty));
        }
    }
}
