/*
 * Four notification search field codes, matching the first four event notification codes.
 */
namespace Jalderia.Base
{
  public enum NotificationSearchFields : long
  {
    EventId = 1,
    Level = 2,
    CreationTime = 3,
    Component = 4
  }
}
