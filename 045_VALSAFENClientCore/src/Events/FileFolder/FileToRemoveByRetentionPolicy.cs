/*
 * Bus event carrying a FileRetentionPolicyInfo to each Action<FileRetentionPolicyInfo> subscriber.
 */
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileToRemoveByRetentionPolicy : Event<FileRetentionPolicyInfo>
    {
    }
}
