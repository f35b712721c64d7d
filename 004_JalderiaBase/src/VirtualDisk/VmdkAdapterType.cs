/*
 * VMDK adapter kinds numbered from one; a zero value matches none.
 */
namespace Jalderia.Base.VirtualDisk
{
   using System;

   [Serializable]
   public enum VmdkAdapterType
   {
      Ide = 1,
      BusLogic,
      LsiLogic,
      LegacyEsx,
   }
}
