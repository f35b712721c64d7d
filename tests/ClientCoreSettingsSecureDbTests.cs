using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DorbeVex.Common.Exceptions;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Client.Core.Settings;
using Xunit;

namespace VALSAFEN.Tests
{
    // Settings, secure storage and the local database.
    public class ClientCoreSettingsSecureDbTests
    {
        // UltraSafe Prime: data sealed through the account's envelope key opens with its private key only.
        [Fact]
        public void EnvelopeKeyOpensWithRecipientKeyAndRefusesAnother()
        {
            var recipient = P256.GenerateKeyPair();
            var encapsulator = new P256EciesEncapsulator();
            var key = new PrimeEnvelopeEncKey(recipient.PublicKey, recipient.PrivateKey, encapsulator);
            var otherKey = new PrimeEnvelopeEncKey(recipient.PublicKey, P256.GenerateKeyPair().PrivateKey, encapsulator);
            var data = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();

            var sealedData = new MemoryStream();
            using (var writer = key.OpenEncryptingStream(sealedData, null))
                writer.Write(data, 0, data.Length);

            var opened = new MemoryStream();
            sealedData.Position = 0;
            using (var reader = key.OpenDecryptingStream(sealedData, null))
                reader.CopyTo(opened);
            Assert.Equal(data, opened.ToArray());

            sealedData.Position = 0;
            Assert.Throws<CryptographicException>(() => otherKey.OpenDecryptingStream(sealedData, null));

            // A cut-off envelope is refused, not returned short.
            var cut = new MemoryStream(sealedData.ToArray().Take((int)sealedData.Length - 20).ToArray());
            using (var reader = key.OpenDecryptingStream(cut, null))
                Assert.Throws<CryptographicException>(() => reader.CopyTo(new MemoryStream()));
        }

        // The escrow wrap carries its AlgId and refuses a wrong key or a changed header.
        [Fact]
        public void EscrowWrapRefusesWrongKeyAndChangedHeader()
        {
            var recipient = P256.GenerateKeyPair();
            var secret = Encoding.UTF8.GetBytes("legacy-key-hex");

            var blob = PrimeLegacyKeyEscrow.Wrap(AlgId.P256EciesAesGcm, recipient.PublicKey, secret);
            Assert.True(PrimeLegacyKeyEscrow.TryPeekAlgId(blob, out var peeked));
            Assert.Equal(AlgId.P256EciesAesGcm, peeked);
            Assert.Equal(secret, PrimeLegacyKeyEscrow.Unwrap(recipient.PrivateKey, blob, out _));

            Assert.Throws<CryptographicException>(() => PrimeLegacyKeyEscrow.Unwrap(P256.GenerateKeyPair().PrivateKey, blob, out _));
            blob[1] = (byte)AlgId.X25519HpkeChaChaPoly;
            Assert.Throws<CryptographicException>(() => PrimeLegacyKeyEscrow.Unwrap(recipient.PrivateKey, blob, out _));
        }

        // Convenient mode: the private key comes back with the passphrase; a wrong one is refused.
        [Fact]
        public void ConvenientWrapNeedsThePassphrase()
        {
            var pair = P256.GenerateKeyPair();
            var wrapped = EnvelopeKeyMaterial.WrapForConvenient(pair.PrivateKey, "correct horse");

            Assert.Equal(pair.PublicKey, P256.DerivePublicKey(EnvelopeKeyMaterial.UnwrapForConvenient(wrapped, "correct horse")));
            Assert.Throws<CryptographicException>(() => EnvelopeKeyMaterial.UnwrapForConvenient(wrapped, "wrong"));
        }

        // The config file is written by Config and read back by the same XML form.
        [Fact]
        public void ConfigSavesToTheDataFolder()
        {
            Directory.CreateDirectory(ApplicationSettings.CommonApplicationDataFolder);
            var before = Config.Instance.ForceMicrosoftVssProvider;
            Config.Instance.ForceMicrosoftVssProvider = !before;
            Config.Instance.Save();

            var data = ConfigData.Load(Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "config.xml"));
            Assert.Equal(!before, data.ForceMicrosoftVssProvider);

            Config.Instance.ForceMicrosoftVssProvider = before;
            Config.Instance.Save();
        }

        // The installation id is kept machine-protected (DPAPI); a value that does not decrypt is refused,
        // which Config answers by reading it as a plain GUID.
        [Fact]
        public void InstallationIdProtectionRoundTripsAndRefusesPlainText()
        {
            var protector = new GuidProtector(new MachineProtector(DataProtectionScope.LocalMachine));
            var id = Guid.NewGuid();
            var protectedId = protector.ToProtectedString(id);

            Assert.DoesNotContain(id.ToString(), protectedId);
            Assert.Equal(id, protector.FromProtectedString(protectedId));
            Assert.Throws<ConfigurationProtectionException>(() => protector.FromProtectedString(id.ToString()));
        }

        // A user's settings and the shared scheduling settings survive a save and a load.
        [Fact]
        public void UserSettingsRoundTrip()
        {
            var login = "settings-" + Guid.NewGuid().ToString("N");
            var settings = UserSettings.Load(login);
            settings.ThrottleFromDay = DayOfWeek.Sunday;
            settings.SpeedThrottlingKbPerSecond = 512;
            settings.SchedulingSettings.PauseIfACPowerLost = true;
            settings.Save();

            var loaded = UserSettings.Load(login);
            Assert.Equal(DayOfWeek.Sunday, loaded.ThrottleFromDay);
            Assert.Equal(512, loaded.SpeedThrottlingKbPerSecond);
            Assert.True(loaded.SchedulingSettings.PauseIfACPowerLost);
            File.Delete(UserSettings.GetFilePath(login));
        }

        // A rebranding file's entry for the product wins over the generic entry of the same name.
        [Fact]
        public void RebrandingFileTakesTheProductEntryOverTheGenericOne()
        {
            var file = new VALSAFEN.Client.Core.Settings.Xml.RebrandingFile(
                "<Rebranding><Caption>Generic</Caption><Site>site</Site><PC><Caption>Desktop</Caption></PC></Rebranding>",
                DorbeVex.Common.Rebrand.RebrandingProduct.PC, new Operations.Logger.NullLogger());
            Assert.Equal("Desktop", file.GetValue<string>("Caption"));
            Assert.Equal("site", file.GetValue<string>("Site"));
        }

        // Rebranding of an entity that neither the server nor the cache holds gives no manager URL,
        // so the settings' URL is used.
        [Fact]
        public void RebrandingWithoutServerOrCacheGivesNoManagerUrl()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rebranding-" + Guid.NewGuid().ToString("N"));
            try
            {
                var rebranding = new VALSAFEN.Client.Core.Settings.Rebranding.WebRebranding("http://127.0.0.1:9", folder, "Acme Corp");
                Assert.Null(rebranding.OnlineBackupManagerUrl());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // A protect record written to the account's SQLite database is read back by its path; an unknown path gives null.
        [Fact]
        public void ProtectRepositoryRoundTripThroughSqlite()
        {
            var folder = Path.Combine(Path.GetTempPath(), "protect-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var db = new SqliteDatabaseFactory(folder, "tester").NewProtectDatabase(new object()).Result;
            var repository = new ProtectRepository(db);
            var modified = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var record = new ProtectRecord(@"C:\Docs\report.docx", modified, "ab12", 4096, modified.AddHours(1), null, null, null, null);

            using (var writer = repository.OpenWriter())
                writer.Write(new IProtectRecord[] { record });

            using (var reader = repository.OpenReader())
            {
                var read = reader.Read(@"C:\Docs\report.docx");
                Assert.NotNull(read);
                Assert.Equal("ab12", read.Hash);
                Assert.Equal(4096, read.FileSize);
                Assert.Equal(modified.AddHours(1), read.BackupDateUtc);
                Assert.Null(reader.Read(@"C:\Docs\other.docx"));
            }
        }

        // A protect database of the older layout (the whole path in one column) is converted when it
        // is opened; two paths that differ only in letter case become one file, as the new columns
        // ignore case.
        [Fact]
        public void OldProtectDatabaseWithPathsDifferingInCaseIsConverted()
        {
            var folder = Path.Combine(Path.GetTempPath(), "protect-old-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var factory = new SqliteDatabaseFactory(folder, "tester");
            using (var connection = new SQLiteConnection("Data Source=" + factory.ProtectDbFilePath))
            using (var command = new SQLiteCommand(@"CREATE TABLE ProtectedFiles (filePath TEXT, modifyDate TIMESTAMP, fileSize INTEGER,
sha256hash TEXT, backupDate TIMESTAMP, deleteDate TIMESTAMP, notificationDeletedSentOn TIMESTAMP, notificationMoveToCloudSentOn TIMESTAMP,
notificationUnchangedSentOn TIMESTAMP);
INSERT INTO ProtectedFiles (filePath, fileSize, sha256hash) VALUES (@first, 10, 'ab12'), (@second, 10, 'ab12');", connection))
            {
                command.Parameters.AddWithValue("@first", Path.Combine(folder, "Docs", "a.txt"));
                command.Parameters.AddWithValue("@second", Path.Combine(folder, "docs", "a.txt"));
                connection.Open();
                command.ExecuteNonQuery();
            }

            var db = factory.NewProtectDatabase(new object()).Result;

            using (var reader = new ProtectRepository(db).OpenReader())
                Assert.Equal("ab12", reader.Read(Path.Combine(folder, "Docs", "a.txt")).Hash);
        }

        // The stored password hash accepts the password only.
        [Fact]
        public void PasswordHashVerifiesOnlyThePassword()
        {
            var hash = PasswordHash.CreateHash("S3cret!pass");
            Assert.True(PasswordHash.Verify("S3cret!pass", hash));
            Assert.False(PasswordHash.Verify("s3cret!pass", hash));
            Assert.NotEqual(hash, PasswordHash.CreateHash("S3cret!pass"));
        }
    }
}
