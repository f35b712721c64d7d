/*
 * Browses and edits a folder tree addressed by arrays of name segments. Folders are listed, looked
 * up, created and renamed, and BuildAddress turns a segment path into an address string.
 */
using System.Collections.Generic;

using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaLocationAddressBuilder
    {
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaLocationFolderInfo> EnumFolders(string[] path);
        
        [AllowedRole(Permission.ReadOnly)]
        bool GetFolder(string[] path, out JalderiaLocationFolderInfo folderInfo);

        void CreateFolder(string[] path, out JalderiaLocationFolderInfo folderInfo);

        void RenameFolder(string[] path, string newName);
        
        [AllowedRole(Permission.ReadOnly)]
        string BuildAddress(string[] path);
    }
}
