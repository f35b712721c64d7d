using System.Collections.Specialized;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;

namespace CalnoNo.TreeView.FSProviders
{
    /// <summary>
    /// The size calculator of RightClick and ProtectListsService: 045's FileSystemCacheCalc (which
    /// counts files inside the given folders once) taking the string collections they pass.
    /// </summary>
    public class FSCacheProcess : FileSystemCacheCalcCore
    {
        public long Calc(StringCollection folderList, StringCollection filesList)
        {
            return Calc(folderList.Cast<string>().ToList(), filesList.Cast<string>().ToList());
        }
    }
}
