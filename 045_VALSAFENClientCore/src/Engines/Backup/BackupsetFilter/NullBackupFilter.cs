/*
 * Accepts every unit and folder and returns a null description, so nothing is ever excluded by it.
 */
using VALSAFEN.Client.Core.Engines.Domain;

// ReSharper disable CheckNamespace
namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
// ReSharper restore CheckNamespace
 {
     public class NullBackupFilter : IBackupsetFilter
     {
         public string Description() { return null; }

         public bool CanBackupFolder(string path)
       {
          return true;
       }

         public bool CanBackupUnit(DataUnit file)
        {
           return true;
        }

     }
 }
