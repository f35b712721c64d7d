/*
 * Parses one '?'-separated recovery record into keys, folder, file name, date, size in KB and
 * system name. The fields sit at fixed positions, or are counted from the end when the path itself
 * was split into extra fields. GenerateFolderKey joins the system name and folder into a single
 * key string.
 */
using System;
using System.Globalization;
using System.IO;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
   public class RecoveryRecord
   {
      private readonly DateTime _fileDate;
      private readonly long _fileSizeKb;


      public RecoveryRecord(string recordString)
      {
         string[] parts = recordString.Split('?');
         Vlistpk = parts[0].Trim();
         Deltapk = parts[1];
         int folderPathPartsCount = parts.Length;
         int datePartIndex = 3;
         int sizePartIndex = 4;
         int systemNamePartIndex = 5;
         string filenameWithFolder;

         // With more than nine fields, date, size and system name are taken as the sixth, fifth
         // and fourth from the end, and every field between index 2 and the date is rejoined with
         // '_'. For example, 10 fields gives date 4, size 5, system name 6, and joins parts[2] and
         // parts[3]. With nine or fewer, fewer than six fields throws IndexOutOfRangeException.
         if(folderPathPartsCount > 9)
         {
            datePartIndex = folderPathPartsCount - 6;
            sizePartIndex = folderPathPartsCount - 5;
            systemNamePartIndex = folderPathPartsCount - 4;
            //Folder in V1 was Relpath_orig field and required JOIN with VL entry, V2 record stores it with the record
            filenameWithFolder = string.Join("_", parts, 2, datePartIndex - 2).TrimStart(Path.DirectorySeparatorChar);
         }
         else
         {
            filenameWithFolder = parts[2].TrimStart(Path.DirectorySeparatorChar);
         }

         // Splits at the last separator; leading separators were already trimmed, so a path such
         // as "a\b\c.txt" yields folder "a\b" and file "c.txt".
         int separatorPosition = filenameWithFolder.LastIndexOf(Path.DirectorySeparatorChar);
         if(separatorPosition < 0)
         {
            // With no separator, FolderPath and FileName both hold the whole string.
            FolderPath = filenameWithFolder.TrimStart(Path.DirectorySeparatorChar);
            FileName = filenameWithFolder.TrimStart(Path.DirectorySeparatorChar);
         }
         else
         {
            FolderPath = filenameWithFolder.Substring(0, separatorPosition);
            FileName = filenameWithFolder.Substring(separatorPosition + 1);
         }

         // A date that fails to parse leaves FileDate at DateTime.MinValue, and no error is
         // raised.
         DateTime.TryParse(parts[datePartIndex], CultureInfo.InvariantCulture, DateTimeStyles.None, out _fileDate);

         string sizePart = parts[sizePartIndex];
         // The last three characters of the size field are dropped before parsing. A size shorter
         // than three characters leaves zero, as does a non-numeric one.
         long.TryParse(sizePart.Substring(0, Math.Max(0, sizePart.Length - 3)), out _fileSizeKb);

         SysName = parts[systemNamePartIndex];
      }

      public string FolderPath { get; }
      public string SysName { get; }
      public string FileName { get; }
      public string Vlistpk { get; }
      public string Deltapk { get; }
      public DateTime FileDate { get { return _fileDate; } }
      public long FileSizeKb { get { return _fileSizeKb; } }

      public string SystemAndFolderPath { get { return GenerateFolderKey(SysName, FolderPath); } }
      /// <summary>
      /// Produces "sysName|folderPath", e.g. "PC1|docs\work", so folders on different systems give
      /// different keys.
      /// </summary>
      public static string GenerateFolderKey(string sysName, string folderPath)
      {
         return sysName + "|" + folderPath;
      }
   }
}
