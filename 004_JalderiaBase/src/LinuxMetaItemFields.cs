/*
 * Linux item fields: only MountPoint, value 1, beyond None.
 */
namespace Jalderia.Base
{
  public enum LinuxMetaItemFields
  {
    None = 0,
    MountPoint,
  }
}
