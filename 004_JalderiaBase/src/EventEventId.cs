/*
 * Event levels from Error at 1 to Debug at 4, with None as zero.
 */
namespace Jalderia.Base
{
  public enum EventEventId : long
  {
    None = 0,
    Error = 1,
    Warning = 2,
    Information = 3,
    Debug = 4,
  }
}
