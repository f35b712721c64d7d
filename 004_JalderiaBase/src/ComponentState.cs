/*
 * Component lifecycle states in order; Running is an alias of Started.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  public enum ComponentState
  {
    None = 0,
    Initialized,
    StartPending,
    Started,
    StopPending,
    Stopped,
    Running = Started,
  }
}
