/*
 * Task notification search field codes 1 through 20, without gaps. The first four match the shared
 * notification codes, and the rest cover policy, state, hierarchy, duration, targets and backup
 * destinations and sizes.
 */
namespace Jalderia.Base
{
  public enum TaskNotificationSearchFields : long
  {
    EventId                 = 1,
    Level                   = 2,
    CreationTime            = 3,
    Component               = 4,
    PolicyId                = 5,
    PolicyName              = 6,
    PolicyType              = 7,
    State                   = 8,
    ResultStatus            = 9,
    Target                  = 10,
    SubtaskCount            = 11,
    HierarchyLevel          = 12,
    IsComposite             = 13,
    ActivityId              = 14,
    ActivityComponent       = 15,
    IsValidationTask        = 16,
    Duration                = 17,
    TargetNames             = 18,
    BackupDestinations      = 19,
    BackupDataSizes         = 20,
  }
}
