/*
 * Block allocation policies start at one, so a zero value names neither member.
 */
namespace Jalderia.Base.VirtualDisk
{
   using System;

   [Serializable]
   public enum BlockAllocationPolicy
   {
      None         = 0x1,
      AllocateAll  = 0x2
   };
}
