/*
 * Event-bus event type whose payload type argument is FileRetentionPolicyInfo.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library.Core.FileFolderPolicy;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    public class FileToRemoveByRetentionPolicy : Event<FileRetentionPolicyInfo>
    {
    }
}
