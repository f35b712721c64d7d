/*
 * Filter operators. From Equal (2) on, each value doubles: 4, 8, 16, 32, 64. The k names are
 * aliases.
 */
namespace Jalderia.Base
{
  public enum FilterOperator
  {
    Undefined,
    Not,
    Equal,
    LessThan = Equal * 2,
    GreaterThan = LessThan * 2,
    In = GreaterThan * 2,
    Between = In * 2,
    Like = Between * 2,
    kNone = Undefined,
    kIn = In,
    kBetween = Between,
    kLike = Like,
  }
}
