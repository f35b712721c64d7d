/*
 * Retention policy kinds with fixed values 0 to 2. Two apply to file and folder backups and one to
 * ImageStream.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy
{
    public enum RetentionPolicyType
    {
        FileFolderRemoveUnchangedFiles = 0,
        FileFolderRemoveDeletedFiles = 1,
        ImageStreamMoveToCloud = 2
    }
}
