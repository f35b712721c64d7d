/*
 * Combinable flags for session virtualization: ESX 1, NFS 2, Uim 4, and None as zero.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum SessionVirtualization : long
  {
    None = 0,
    Esx = 1,
    Nfs = 2,
    Uim = 4,
  }
}
