/*
 * VSS usage kinds, from Undefined at zero to Other at four.
 */
namespace Jalderia.Base.Vss
{
   public enum VssUsageType
   {
      Undefined = 0,
      BootableSystemState = 1,
      SystemService = 2,
      UserData = 3,
      Other = 4,
   }
}
