/*
 * Test scenarios: Default as zero, VM backup 1, VM restore 2. VmBackupScenario aliases VmBackup.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  public enum TestScenarioType
  {
    Default = 0,
    VmBackup = 1,
    VmRestore = 2,
    VmBackupScenario = VmBackup,
  }
}
