/*
 * Guest VSS snapshot kinds; Unknown is -1, so a zero value is Copy.
 */
namespace Jalderia.Base.Vss
{
   using System;

   [Serializable]
   public enum VssGuestSnapshotType
   {
      Unknown = -1,
      Copy = 0,
      Full = 1,
      FullDelayed = 2,
   }
}
