/*
 * VSS component kinds: Undefined zero, Database one, FileGroup two.
 */
namespace Jalderia.Base.Vss
{
   public enum VssComponentType
   {
      Undefined = 0x0,
      Database = 0x1,
      FileGroup = 0x2,
   }
}
