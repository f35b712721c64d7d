/*
 * Defines the bus event for a file removed under a retention policy, with an immutable payload of
 * its full name and a FileDeletedByRetentionPolicyLocation value.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileDeletedByRetentionPolicy : Event<FileDeletedByRetentionPolicyArgs>
    {
    }
    
    public class FileDeletedByRetentionPolicyArgs
    {
        public FileDeletedByRetentionPolicyArgs(string fullName, FileDeletedByRetentionPolicyLocation location)
        {
            FullName = fullName;
            Location = location;
        }

        public string FullName { get; }
        public FileDeletedByRetentionPolicyLocation Location { get; }
    }
}
