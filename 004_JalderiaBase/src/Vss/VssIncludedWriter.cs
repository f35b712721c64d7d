/*
 * A writer's name and instance name, with its list of VssIncludedComponent entries.
 */
using System;
using System.Collections.Generic;


namespace Jalderia.Base.Vss
{
  public class VssIncludedWriter
  {
    public String WriterName;
    public String InstanceName;
    public IEnumerable<VssIncludedComponent> Components;
  }
}
