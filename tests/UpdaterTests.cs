using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Updater;
using Updater.Shared;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    public class UpdaterTests
    {
        // A channel in a local folder: the description PCClientGeneric.xml and an unsigned package that asks for a signature check.
        private static string MakeChannel(string releases)
        {
            string dir = Path.Combine(Path.GetTempPath(), "channel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "pkg.exe"), "not a signed program");
            File.WriteAllText(Path.Combine(dir, "PCClientGeneric.xml"),
                "<?xml version=\"1.0\"?><UpdateChannelDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Descriptions>"
                + releases + "</Descriptions></UpdateChannelDescription>");
            return dir;
        }

        private static string Release(string version, string inner = "") =>
            "<VersionDescription ProductVersion=\"" + version + "\" BuildType=\"Generic\"><UpdateUrl>pkg.exe</UpdateUrl>" + inner
            + "<UpdateLogic xsi:type=\"UpdateLogicRunEXE\"><CheckSignature>true</CheckSignature></UpdateLogic></VersionDescription>";

        private static UpdaterUpdateCommand Command(string channelDir) => new UpdaterUpdateCommand
        {
            BaseUri = new Uri(channelDir + "/"),
            ProductName = "PCClientGeneric",
            InstalledClientVersion = new Version(1, 0, 0, 0),
            InstalledProductVersion = new Version(1, 0, 0, 0),
            AccountName = "user@example",
            EntityId = 7,
            BuildType = "Generic",
            LogLevel = "Info"
        };

        // Updater.exe as 051's UpdaterApplicationWrapper starts it: a command file, then its output read line by line.
        private static (int ExitCode, List<string> Lines) RunUpdater(UpdaterCommands updaterCommand, UpdaterUpdateCommand command)
        {
            string commandFile = command.Write();
            var exe = Path.Combine(TestPaths.Bin, "Updater.exe");
            var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {updaterCommand} \"{commandFile}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            var lines = new List<string>();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null) lines.Add(line);
            process.WaitForExit();
            File.Delete(commandFile);
            return (process.ExitCode, lines);
        }

        [Fact]
        public void HasUpdateReportsTheNewerVersionOfTheChannel()
        {
            var run = RunUpdater(UpdaterCommands.HasUpdate, Command(MakeChannel(Release("2.0.0.0") + Release("1.5.0.0"))));

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("HasUpdate:2.0.0.0", run.Lines);
            Assert.True(UpdateVerdict.TryParse(run.Lines.Single(l => l.StartsWith("Verdict:")), out var verdict));
            Assert.Equal(UpdateVerdict.Kinds.Eligible, verdict.Kind);
            Assert.Contains(run.Lines, l => UpdateProgressEventArgs.TryGetProgress(l, out var p) && p.CurrentStage == UpdaterStages.CheckingVersion);
            Assert.Equal("Updater:Completed", run.Lines.Last());
        }

        [Fact]
        public void CheckAndUpdateDownloadsThePackageAndRefusesItUnsigned()
        {
            var run = RunUpdater(UpdaterCommands.CheckAndUpdate, Command(MakeChannel(Release("2.0.0.0"))));

            Assert.Equal(1, run.ExitCode);
            Assert.Contains(run.Lines, l => UpdateProgressEventArgs.TryGetProgress(l, out var p) && p.CurrentStage == UpdaterStages.Downloading && p.Progress == 100);
            Assert.Contains(run.Lines, l => l.Contains("SignatureNotFoundException"));
            Assert.DoesNotContain(run.Lines, l => l.Contains("Running "));
        }

        [Fact]
        public void NoNewerVersionIsUpToDateAndHasUpdateFalse()
        {
            var command = Command(MakeChannel(Release("1.0.0.0") + Release("0.9.0.0")));
            var run = RunUpdater(UpdaterCommands.HasUpdate, command);

            Assert.Contains("HasUpdate:False", run.Lines);
            Assert.Contains("Verdict:Kind=UpToDate", run.Lines);
        }

        [Fact]
        public void ResolvePicksTheNewestReleaseThatPassesEveryGate()
        {
            var machine = new MachineFacts { OSVersion = new Version(10, 0), Platform = PlatformID.Win32NT, Now = new DateTime(2026, 1, 1) };
            var channelDir = MakeChannel(
                Release("3.0.0.0").Replace("BuildType=\"Generic\"", "BuildType=\"Home\"")
                + Release("2.5.0.0", "<UpdateGroups><UpdateGroupPrerequisite AvailableFrom=\"2027-01-01T00:00:00\" /></UpdateGroups>")
                + Release("2.0.0.0", "<UpdateGroups><UpdateGroupPrerequisite><AccountNameMask>other*</AccountNameMask></UpdateGroupPrerequisite>"
                    + "<UpdateGroupPrerequisite><AccountNameMask>user@*</AccountNameMask></UpdateGroupPrerequisite></UpdateGroups>"));
            var channel = UpdateChannel.Load(new Uri(channelDir + "/"), "PCClientGeneric");

            // 3.0 is for another build type and 2.5 not yet available; 2.0 admits the account through its second group.
            var resolution = channel.Resolve(Command(channelDir), machine);
            Assert.Equal("2.0.0.0", resolution.SelectedVersion.ProductVersion);

            // Asked for exactly 2.5, the newest candidate's first failing gate is the verdict.
            var command = Command(channelDir);
            command.TargetVersion = new Version(2, 5, 0, 0);
            var blocked = channel.Resolve(command, machine).Verdict;
            Assert.Equal(UpdateVerdict.Kinds.Blocked, blocked.Kind);
            Assert.Equal(UpdateGate.AvailableFrom, blocked.Gate);
            Assert.Equal(new DateTime(2027, 1, 1), blocked.AvailableFrom);

            // Another build type is never offered.
            command.TargetVersion = new Version(3, 0, 0, 0);
            var notOffered = channel.Resolve(command, machine).Verdict;
            Assert.Equal(UpdateGate.BuildType, notOffered.Gate);
            Assert.True(notOffered.NotOffered);
        }

        // A version of two parts, as new Version(2, 0), goes into the command file with four.
        [Fact]
        public void ATwoPartVersionIsWrittenToTheCommandFile()
        {
            var command = Command(Path.GetTempPath());
            command.TargetVersion = new Version(2, 0);
            string file = command.Write();
            Assert.Equal(new Version(2, 0, 0, 0), (Version)UpdaterUpdateCommand.Read(file).TargetVersion);
            File.Delete(file);
        }

        [Fact]
        public void VersionRangesAreInclusiveAndOpenWhereABoundIsMissing()
        {
            Assert.True(UpdateChannel.InRange(new Version(1, 2), new Version(1, 2), new Version(1, 2)));
            Assert.True(UpdateChannel.InRange(new Version(9, 0), new Version(1, 0), null));
            Assert.False(UpdateChannel.InRange(new Version(1, 0), new Version(1, 0, 1), null));
            Assert.False(UpdateChannel.InRange(null, new Version(1, 0), null));
            Assert.Null(UpdateChannel.ParseVersion("not a version"));
        }

        // 051: the outcomes an update run left are reported through the accounts they name, as client update
        // events to central management; a reported outcome's file is removed, one whose account is not signed
        // in stays for a later run.
        [Fact]
        public void OutcomesAreReportedThroughTheirAccountAndOnlyReportedOnesRemoved()
        {
            string folder = Path.Combine(Path.GetTempPath(), "outcomes-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount("outcome", "secret1", "Out", "out@example.test", false, false);
                Bootstrapper.SetupWeb();
                var account = new Account(new Credentials { Login = "outcome", AuthToken = standIn.Store.Find("outcome").Token });
                foreach (var file in Directory.Exists(UpdateOutcomeLocation.Shared) ? Directory.GetFiles(UpdateOutcomeLocation.Shared) : new string[0])
                    File.Delete(file);
                new UpdateOutcome { ProductName = "PCClientGeneric", AccountName = "outcome", TargetVersion = "2.0.0.0", Summary = "unsigned" }
                    .Write(UpdateOutcomeLocation.Shared);
                new UpdateOutcome { ProductName = "PCClientGeneric", AccountName = "other", TargetVersion = "2.0.0.0" }
                    .Write(UpdateOutcomeLocation.Shared);

                UpdateOutcomeReporter.ForClientRun(new[] { account }).Report();

                string reported = standIn.Store.Read(d => d.Records.Find(r => r.Kind == "ClientUpdateEvent" && r.UserName == "outcome")?.Text);
                Assert.Equal("UpdateFailed PCClientGeneric 2.0.0.0 unsigned", reported);
                var left = Directory.GetFiles(UpdateOutcomeLocation.Shared);
                Assert.Single(left);
                Assert.Contains("<AccountName>other</AccountName>", File.ReadAllText(left[0]));
            }
        }
    }
}
