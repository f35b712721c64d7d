using System;
using System.Linq;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Wizards.Steps;
using VALSAFEN.Build.Generic;
using Xunit;

namespace VALSAFEN.Tests
{
    // The edition's forms as the sign-in takes them (BuildLoaderUi, by the build type, from
    // the program folder): the Generic edition gives GenericBuildUi, whose set-up wizard runs the
    // account type and passphrase pages before the scanner, backup set and schedule pages.
    public class EditionUiTests
    {
        [Fact]
        public void GenericEditionGivesItsBuildUiAndSetupWizard()
        {
            var loader = new BuildLoaderUi();

            loader.InitSpecificBuild("Generic", TestPaths.Bin);

            var buildUi = Assert.IsType<GenericBuildUi>(loader.BuildUi);
            var steps = buildUi.WizardBuilder.BuildSetupWizard(buildUi.Context).Steps.Select(s => s.GetType()).ToArray();
            Assert.Equal(new[] { typeof(ChangeAccountTypeStep), typeof(ConfirmPassPhraseStep), typeof(ScannerStep), typeof(BackupsetStepGeneric), typeof(SchedulerStep) }, steps);
        }

        // The Business edition's set-up wizard ends with the upgrade, schedule and finish pages.
        [Fact]
        public void BusinessEditionGivesItsBuildUiAndSetupWizard()
        {
            var loader = new BuildLoaderUi();

            loader.InitSpecificBuild("Business", TestPaths.Bin);

            Assert.Equal("VALSAFEN.Build.Business.BusinessBuildUi", loader.BuildUi.GetType().FullName);
            var steps = loader.BuildUi.WizardBuilder.BuildSetupWizard(loader.BuildUi.Context).Steps.Select(s => s.GetType()).ToArray();
            Assert.Equal(new[] { typeof(ChangeAccountTypeStep), typeof(ConfirmPassPhraseStep), typeof(ScannerStep), typeof(BackupsetStep), typeof(UpgradeStep), typeof(SchedulerStep), typeof(FinishStep) }, steps);
        }
    }
}
