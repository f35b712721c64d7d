/*
 * Holds the settings of a VM backup test scenario; the internal constructor copies them from the
 * Base wire object and casts its parameters to VMBackupScenarioParams, so it handles only that
 * kind of parameters.
 */
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class TestScenario
	{
		public TestScenario()
		{
		}

		internal TestScenario(Base.TestScenario testScenario)
		{
			ScenarioType = testScenario.scenarioType;
			DiskVolumeDataSize = ((VMBackupScenarioParams) testScenario.parameters).diskVolumeDataSize;
			ReadCount = ((VMBackupScenarioParams) testScenario.parameters).readCount;
			IndexDataSize = ((VMBackupScenarioParams) testScenario.parameters).indexDataSize;
		}

		public TestScenarioType ScenarioType { get; internal set; }

		public long DiskVolumeDataSize { get; set; }

		public long ReadCount { get; set; }

		public long IndexDataSize { get; set; }
	}
}
