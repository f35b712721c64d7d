/*
 * VHD disk kinds valued one to three; zero matches no member.
 */
namespace Jalderia.Base.VirtualDisk
{
   using System;

   [Serializable]
   public enum VhdDiskType
   {
      Fixed   = 1,
      Dynamic = 2,
      Diff    = 3,
   }
}
