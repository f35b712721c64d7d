using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum SearchFilterOperator
  {
    /// <summary>
    /// Base members mirror FilterOperator values, so casts between the two keep their meaning.
    /// </summary>
    Undefined           = FilterOperator.Undefined,
    Not                 = FilterOperator.Not,
    Equal               = FilterOperator.Equal,
    LessThan            = FilterOperator.LessThan,
    GreaterThan         = FilterOperator.GreaterThan,
    In                  = FilterOperator.In,
    Between             = FilterOperator.Between,
    Like                = FilterOperator.Like,
    /// <summary>
    /// BitSet is 128.
    /// </summary>
    BitSet              = Like * 2,

    /// <summary>
    /// Not | LessThan is 5; Not | GreaterThan below is 9.
    /// </summary>
    GreaterOrEqual      = Not  | LessThan,
    LessOrEqual         = Not  | GreaterThan,
  }
}
