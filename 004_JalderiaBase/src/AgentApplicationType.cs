/*
 * Application kinds an agent handles, numbered from 1 as unsigned 32-bit values; Pat is marked
 * obsolete.
 */
using System;

namespace Jalderia.Base
{
  public enum AgentApplicationType : uint
  {
    Volumes = 1,
    Exchange = 2,
    SqlServer = 3,
    SharePoint = 4,
    [Obsolete]
    Pat = 5,
    HyperV = 6,
    Files = 7,
    Wipe = 8,
  }
}
