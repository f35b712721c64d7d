/*
 * VSS data source kinds; Undefined is zero and Other is three.
 */
namespace Jalderia.Base.Vss
{
   public enum VssSourceType
   {
      Undefined = 0,
      TransactedDatabase = 1,
      NontransactedDatabase = 2,
      Other = 3,
   }
}
