namespace Jalderia.Base.VirtualDisk
{
   using System;
   using System.ComponentModel;

   /// <summary>
   /// The types of virtual disk formats supported
   /// </summary>
   [Serializable]
   public enum VirtualDiskFormat
   {
      /// <summary>
      /// Numbering starts at 1, so default(VirtualDiskFormat), which is 0, is not a named format.
      /// </summary>
      PVHD = 1, // JALDERIA virtual hard disk
      VMDK = 2, // VMWare virtual disk
      VHD  = 3, // Microsoft file based virtual hard disk
      VHDX = 4, // Microsoft block based virtual hard disk
      VDI  = 5, // Oracle's VirtualBox HDD Container Image
   }

   [Serializable]
   public enum PvhdCompressionType
   {
      /// <summary>
      /// The Order values differ from the enum values. The enum values are None 0, DEFLATE 1, LZ4
      /// 2, RLEP 3. The Order ranking is None, RLEP, LZ4, DEFLATE.
      /// </summary>
      [Order(0)]
      None = 0,

      [Order(3)]
      [Description("Best (ZLIB)")]
      DEFLATE,

      [Order(2)]
      [Description("Normal (LZ4)")]
      LZ4,

      [Order(1)]
      [Description("Fast (RLEP)")]
      RLEP
   }
}
