/*
 * Joins conditions with And (0) or Or (1).
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  public enum JunctionOperator
  {
    And   = 0,
    Or    = 1,
  }
}
