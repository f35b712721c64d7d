/*
 * Deletes protect-repository records for a path only when the given system name equals
 * CurrentSystemName, using a case-sensitive ordinal match. The path is first rewritten into a form
 * with a leading slash, then a cleaner removes the files under it recursively.
 */
using System;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Recovery.Tree {
    public class MacProtectRepositoryItemDeleter : IProtectRepositoryItemDeleter {
        public string CurrentSystemName { get; set; }

        public void DeleteProtectRepositoryItem(string sysname, string path) {
            Guard.AgainstNullOrEmpty(sysname, "sysname");
            Guard.AgainstNullOrEmpty(path, "path");

            // we need to delete only records belonging to Mac system
            if (!string.Equals(CurrentSystemName, sysname)) {
                return;
            }

            if (path.StartsWith(@"\\")) {
                // A UNC-style prefix is replaced, so \\share\dir becomes /share/dir.
                path = string.Format("/{0}", path.Substring(2));
            }

            if (!path.StartsWith("/") && !string.IsNullOrEmpty(path)) {
                path = "/" + path;
            }

            // The using block disposes the cleaner even if the deletion throws.
            using (var cleaner = new ProtectRepository(DB.DB.ProtectSync()).OpenCleaner()) {
                cleaner.DeleteFilesInsideFoldersRecursive(new[] {path});
            }
        }
    }
}
