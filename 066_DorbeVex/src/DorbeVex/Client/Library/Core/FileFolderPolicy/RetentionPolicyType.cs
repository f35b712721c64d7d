/*
 * Kinds of retention policy: two for file-folder backups and one for image streams.
 */
namespace DorbeVex.Client.Library.Core.FileFolderPolicy
{
    public enum RetentionPolicyType
    {
        FileFolderRemoveUnchangedFiles,
        FileFolderRemoveDeletedFiles,
        ImageStreamMoveToCloud
    }
}
