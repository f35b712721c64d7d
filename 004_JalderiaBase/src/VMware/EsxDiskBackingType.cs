/*
 * ESX virtual disk backing kinds; Default is zero, the rest follow in order.
 */
namespace Jalderia.Base.VMware
{
   using System;
   
   [Serializable]
   public enum EsxDiskBackingType
   {
      Default = 0,
      Flat,
      RDM,
      SeSparse
   }
}
