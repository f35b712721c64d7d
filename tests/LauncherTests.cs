using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace VALSAFEN.Tests
{
    public class LauncherTests
    {
        // The launcher starts ValleLin.exe from its own folder, with that folder as the working folder.
        [Fact]
        public void StartsValleLinFromItsOwnFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string source = Path.Combine(TestPaths.Bin, "ValleLinLauncher.exe");
            File.Copy(source, Path.Combine(dir, "ValleLinLauncher.exe"));
            // A stand-in ValleLin.exe: a shell script that records its working folder.
            string mark = Path.Combine(dir, "started.txt");
            File.WriteAllText(Path.Combine(dir, "ValleLin.exe"), "#!/bin/sh\npwd > started.txt\n");
            Process.Start("chmod", "+x \"" + Path.Combine(dir, "ValleLin.exe") + "\"").WaitForExit();

            var run = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "ValleLinLauncher.exe") + "\"")
            { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() });
            run.WaitForExit(30000);
            for (int i = 0; i < 100 && !File.Exists(mark); i++) Thread.Sleep(100);

            Assert.True(File.Exists(mark));
            Assert.Equal(dir, File.ReadAllText(mark).Trim());
        }
    }
}
