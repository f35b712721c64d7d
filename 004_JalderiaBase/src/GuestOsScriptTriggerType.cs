/*
 * When a guest OS script runs: before or after a snapshot, or unspecified.
 */
namespace Jalderia.Base
{
  public enum GuestOsScriptTriggerType
  {
    Unspecified = 0,
    PreSnapshot = 1,
    PostSnapshot = 2,
  }
}
