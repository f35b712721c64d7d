/*
 * Cluster backup strategies numbered 0 to 5, with Auto as the zero default.
 */
namespace Jalderia.Base
{
  public enum ClusterBackupStrategy
  {
    Auto = 0,
    Fast,
    Balanced,
    PassivePreferred,
    ActivePreferred,
        AllNodes = 5,
    }
}
