/*
 * Extends the ESX backup policy with one more rule, a test scenario, exposed as the SDK
 * TestScenario type and written back as the Base wire type. The getter builds a new object on each
 * read, so edits to a returned scenario are not saved until it is assigned back to
 * VmBackupScenario.
 */
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class TestEnvironmentPolicy : EsxBackupPolicy
	{
		static TestEnvironmentPolicy()
		{
			AddRaisedProperties(typeof(TestEnvironmentPolicy));
		}

		public TestEnvironmentPolicy(Infrastructure infrastructure) : base(infrastructure)
		{
		}

		[RaisedProperty]
		public TestScenario VmBackupScenario
		{
			get
			{
				TestScenario result = null;
				Base.TestScenario testScenario;
				if (GetSingleRuleValue(JalderiaPolicyRuleType.TestScenario, out testScenario))
				{
					result = new TestScenario(testScenario);
				}
				return result;
			}
			set
			{
				lock (RPolicyLatch)
				{
					if (value == null)
					{
						// A null value is stored as the rule's value as it is, without building
						// any scenario parameters.
						SetSingleRuleValue<TestScenario>(JalderiaPolicyRuleType.TestScenario, null);
					}
					else
					{
						// The scenario type is always set to VmBackupScenario here, whatever
						// ScenarioType the given object holds; only the three size values are
						// copied.
						SetSingleRuleValue(JalderiaPolicyRuleType.TestScenario,
						                   new Base.TestScenario
							                   {
								                   scenarioType = TestScenarioType.VmBackupScenario,
								                   parameters = new VMBackupScenarioParams
									                   {
										                   diskVolumeDataSize = value.DiskVolumeDataSize,
										                   readCount = value.ReadCount,
										                   indexDataSize = value.IndexDataSize
									                   }
							                   });
					}
					IsDirty = true;
				}
				NotifyPropertyChanged("VmBackupScenario");
			}
		}
	}
}
