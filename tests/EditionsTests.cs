using System;
using VALSAFEN.Client.Core.Settings;
using Xunit;

namespace VALSAFEN.Tests
{
    // The edition builds as BuildLoader finds them by the build type in the program
    // folder (VALSAFEN.Build.<type>.dll beside the program, here the output folder).
    public class EditionsTests
    {
        [Theory]
        [InlineData("Generic", "VALSAFEN.Build.Generic.GenericBuild", true)]
        [InlineData("Home", "VALSAFEN.Build.Home.HomeBuild", false)]
        [InlineData("Business", "VALSAFEN.Build.Business.BusinessBuild", false)]
        public void LoaderFindsEachEditionAndItsAnswers(string buildType, string typeName, bool rebrandable)
        {
            var loader = new BuildLoader();

            loader.InitSpecificBuild(buildType, TestPaths.Bin);

            Assert.Equal(typeName, loader.Build.GetType().FullName);
            Assert.True(loader.Build.AuthorizedToRun);
            Assert.Equal(rebrandable, loader.Build.IsRebrandable);
        }
    }
}
