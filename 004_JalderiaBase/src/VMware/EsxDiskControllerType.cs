/*
 * ESX disk controller kinds numbered from zero, so a default value is Unknown.
 */
namespace Jalderia.Base.VMware
{
   using System;

   [Serializable]
   public enum EsxDiskControllerType
   {
      Unknown = 0,
      LsiLogicSAS,
      LsiLogic,
      ParaVirtual,
      BusLogic,
      IDE,
      AHCI,
      SATA,
   }
}
