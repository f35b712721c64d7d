/*
 * Search operators. They reuse the FilterOperator values 0 to 64 and add further single-bit
 * operators. None is 0x8000, not zero.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  [Flags]
  public enum SearchFilterOperator
  {
    Undefined           = FilterOperator.Undefined,
    Not                 = FilterOperator.Not,
    Equal               = FilterOperator.Equal,
    LessThan            = FilterOperator.LessThan,
    GreaterThan         = FilterOperator.GreaterThan,
    In                  = FilterOperator.In,
    Between             = FilterOperator.Between,
    Like                = FilterOperator.Like,
    /// <summary>
    /// Equals 128, the next bit after Like.
    /// </summary>
    BitSet              = Like * 2,

    /// <summary>
    /// Combines Not with the opposite comparison: 1 | 4 gives 5 here, and LessOrEqual is 1 | 8,
    /// which gives 9.
    /// </summary>
    GreaterOrEqual      = Not  | LessThan,
    LessOrEqual         = Not  | GreaterThan,

    /// <summary>
    /// From 0x100 upward, each operator takes its own bit, clear of the values below.
    /// </summary>
    Contain = 0x100,
    Contains = 0x200,
    Beginning = 0x400,
    BeginsWith = 0x800,
    EndsWith = 0x1000,
    InSubnetDiapason = 0x2000,
    NotOperator = 0x4000,
    None = 0x8000,
    Unknown = 0x10000,
    All = 0x20000,
    Empty = 0x40000,
    Eq = 0x80000,
    Equality = 0x100000,
    Equals = 0x200000,
    Ge = 0x400000,
    Gt = 0x800000,
    Le = 0x1000000,
    Lt = 0x2000000,
    Negation = 0x4000000,
    kNone = 0x8000000,
  }
}
