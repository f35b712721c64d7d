/*
 * Where a retention policy deleted a file: local backup or cloud.
 */
namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public enum FileDeletedByRetentionPolicyLocation
    {
        Local,
        Cloud
    }
}
