/*
 * Dialtone actions with values 1, 2 and 4, so each takes its own bit.
 */
namespace Jalderia.Base
{
  public enum Exchange2K7DialtoneAction
  {
    None   = 0,
    Merge  = 1,
    Swap   = 2,
    Remove = 4,
  }
}
