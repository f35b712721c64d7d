/*
 * File system kinds as uint flag values; None is zero and no kind uses bit 0x1.
 */
namespace Jalderia.Base.Storage
{
   using System;

   [Serializable]
   [Flags]
   public enum FileSystemType : uint
   {
      None     = 0x00000000,
      NTFS     = 0x00000002,
      FAT12    = 0x00000004,
      FAT16    = 0x00000008,
      FAT32    = 0x00000010,
      exFAT    = 0x00000020,
      HFSPLUS  = 0x00000040,
      /// <summary>
      /// EXT2 to EXT4 keep the EXT bit 0x80 and add low bits, so masking with EXT matches each of
      /// them.
      /// </summary>
      EXT      = 0x00000080,
      EXT2     = 0x00000081,
      EXT3     = 0x00000082,
      EXT4     = 0x00000083,
      LSWAP    = 0x00000100,
      ReFS     = 0x00000200,
      XFS      = 0x00000400
   };
}
