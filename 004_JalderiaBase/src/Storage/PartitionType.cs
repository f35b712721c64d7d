/*
 * Partition kinds as uint values, each a distinct single bit from 0x1 to 0x10.
 */
namespace Jalderia.Base.Storage
{
   using System;

   [Serializable]
   public enum PartitionType : uint
   {
      Primary  = 0x00000001,
      Logical  = 0x00000002,
      Dynamic  = 0x00000004,
      Gpt      = 0x00000008,
      Apt      = 0x00000010
   };
}
