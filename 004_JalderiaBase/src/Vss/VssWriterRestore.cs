/*
 * When a VSS writer takes part in restore; Undefined is zero.
 */
namespace Jalderia.Base.Vss
{
   public enum VssWriterRestore
   {
      Undefined = 0,
      Never = 1,
      IfReplaceFails = 2,
      Always = 3,
   }
}
