/*
 * Hypervisor kinds: None as zero, then ESX and two Hyper-V kinds.
 */
namespace Jalderia.Base
{
  public enum HypervisorType
  {
    None,
    Esx,
    HyperV1,
    HyperV2,
  }
}
