/*
 * Whether a retention policy deleted the file locally or in the cloud.
 */
namespace DorbeVex.Client.Library.Events.FileFolder
{
    public enum FileDeletedByRetentionPolicyLocation
    {
        Local,
        Cloud
    }
}
