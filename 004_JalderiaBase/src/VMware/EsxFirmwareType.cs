/*
 * ESX firmware kinds with lowercase names: unknown zero, bios one, efi two.
 */
namespace Jalderia.Base.VMware
{
   using System;

   [Serializable]
   public enum EsxFirmwareType
   {
      unknown = 0,
      bios,
      efi
   }
}
