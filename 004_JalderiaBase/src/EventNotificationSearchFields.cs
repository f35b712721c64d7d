/*
 * Numeric codes 1 through 25, without gaps, for event notification search fields. They group
 * target, source, policy, storage and component details.
 */
namespace Jalderia.Base
{
  public enum EventNotificationSearchFields : long
  {
    EventId = 1,
    Level = 2,
    CreationTime = 3,
    Component = 4,
    EventOid = 5,
    Id = 6,
    Type = 7,
    Severity = 8,

    TargetComputerName = 9,
    TargetComputerId = 10,

    SourceComputerName = 11,
    SourceComputerId = 12,

    PolicyName = 13,
    PolicyId = 14,

    TaskId = 15,

    StorageName = 16,
    StorageId = 17,

    ComponentFlag = 18,
    ComponentSource = 19,

    ThreadId = 20,
    HasAttachment = 21,

    Message = 22,

    IdentityName = 23,
    Name = 24,
    Data = 25
  }
}
