using System;

namespace Jalderia.Base
{
	[Serializable]
	// This class stores information about test scenario, one application and its connection parameters 
	public class TestScenario
	{
		// scenarios types
		public TestScenarioType scenarioType;
		// parameters
		public object parameters;
	}
}
