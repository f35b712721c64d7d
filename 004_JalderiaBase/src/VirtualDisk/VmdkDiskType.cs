/*
 * VMDK disk layouts numbered one through eight in declared order, so default(VmdkDiskType) is zero
 * and names none of them.
 */
namespace Jalderia.Base.VirtualDisk
{
   using System;

   /// <summary>
   /// VMDK disk type values
   /// </summary>
   [Serializable]
   public enum VmdkDiskType
   {
      MonolithicSparse = 1,
      MonolithicFlat,
      Vmfs,
      TwoGbMaxExtentSparse,
      TwoGbMaxExtentFlat,
      StreamOptimized,
      DimensionlessSparse,
      DimensionlessFlat
   }
}
