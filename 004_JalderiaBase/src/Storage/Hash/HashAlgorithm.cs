/*
 * Hash algorithm identifiers stored as uint; None is zero.
 */
namespace Jalderia.Base.Storage.Hash
{
   public enum HashAlgorithm : uint
   {
      None           = 0x00000000,
      SHA2           = 0x0000001,
   }
}
