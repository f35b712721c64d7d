/*
 * Task event codes. TaskStarted is 1, then the values jump to 3 and on to 5 through 8.
 */
namespace Jalderia.Base
{
  public enum TaskEventId : long
  {
    None,
    TaskStarted,
    TaskFinished = 3,
    TaskTerminated = 5,
    TaskCancelled = 6,
    TaskTimeout = 7,
    Expired = 8
  }
}
