using ValleLin;
using Xunit;

namespace VALSAFEN.Tests
{
    public class ValleLinStartTests
    {
        // The start reads its command line: a login given makes it a wizard launch that signs in
        // with the login and password given; the other switches set the environment and the first
        // home page's local backup file.
        [Fact]
        public void CommandLineWithLoginIsAWizardLaunch()
        {
            var args = new ValleLinArgs(new[] { "-LOGIN", "ann@example.com", "-password", "secret", "-env", "qa", "-localbackup", "/tmp/b.lbk", "-exchange", "other" });

            Assert.True(args.ShouldRunWizard);
            Assert.Equal("ann@example.com", args.Login);
            Assert.Equal("secret", args.Password);
            Assert.Equal("qa", args.Environment);
            Assert.Equal("/tmp/b.lbk", args.LocalBackupFilePath);
            Assert.True(args.ForceShowExchange);
            Assert.False(args.SilentMode);

            var plain = new ValleLinArgs(new string[0]);
            Assert.False(plain.ShouldRunWizard);
            Assert.Null(plain.Environment);
        }
    }
}
