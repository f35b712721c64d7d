/*
 * VSS component flag bits that combine with OR; Undefined is zero.
 */
namespace Jalderia.Base.Vss
{
   using System;

   [Flags]
   public enum VssComponentFlags
   {
      Undefined = 0x0,
      BackupRecovery = 0x1,
      AppRollbackRecovery = 0x2,
      NotSystemState = 0x4,
   }
}
