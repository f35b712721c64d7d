/*
 * Keeps a fixed set of three .mdb config files across an upgrade by copying them aside and putting
 * them back. Protect copies each existing file to the same name plus ".protected", Remove deletes
 * the originals, and Restore turns the copies back into originals. Restore keeps any original that
 * is present, so the old copies come back only after Remove has deleted the originals. Each
 * per-file operation has its own try, so one failure is logged and the rest still run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public static class OldConfigsProtector
    {
        private const string ProtectedExtension = ".protected";

        private static IEnumerable<string> GetFilesForProtect(string appPath)
        {
            return new[]
                {"db_tbl_Protect.mdb", "db_tbl_tempProtect.mdb", "dbConfig.mdb"}.Select(item =>
                Path.Combine(appPath, item));
        }

        public static void Protect(string appPath, Session session)
        {
            foreach (string file in GetFilesForProtect(appPath))
            {
                if (File.Exists(file))
                {
                    session.Log($"{file}...");
                    try
                    {
                        string protectedFileName = file + ProtectedExtension;
                        // File.Copy without overwrite fails when a .protected copy already exists,
                        // so the older backup is kept and the error is logged.
                        File.Copy(file, protectedFileName);
                        session.Log($"{file} protected");
                    }
                    catch (System.Exception ex)
                    {
                        session.Log("Error on protecting old config file: {0}. {1}", file, ex.Message);
                    }
                }
            }
        }

        public static void Restore(string appPath, Session session)
        {
            // Picks up any *.protected file in appPath, not only the three names Protect creates.
            // A missing folder throws here, outside the per-file try.
            string[] protectedFiles = Directory.GetFiles(appPath, "*" + ProtectedExtension);
            int extensionLength = ProtectedExtension.Length;
            foreach (string file in protectedFiles)
            {
                try
                {
                    // Strips the ten characters of ".protected": dbConfig.mdb.protected becomes
                    // dbConfig.mdb.
                    string orginalFile = file.Substring(0, file.Length - extensionLength);
                    if (File.Exists(orginalFile))
                    {
                        File.Delete(file);
                    }
                    else
                    {
                        File.Move(file, orginalFile);
                    }
                }
                catch (System.Exception ex)
                {
                    session.Log("Error on restoring old config file: {0}. {1}", file, ex.Message);
                }
            }
        }

        public static void Remove(string appPath, Session session)
        {
            foreach (string file in GetFilesForProtect(appPath))
            {
                try
                {
                    File.Delete(file);
                }
                catch (System.Exception ex)
                {
                    session.Log("Error on removing old config file: {0}. {1}", file, ex.Message);
                }
            }
        }
    }
}
