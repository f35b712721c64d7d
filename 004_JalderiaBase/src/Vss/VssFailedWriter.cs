/*
 * Holds a writer name, an instance name and the VssFailedComponent entries reported for that
 * writer.
 */
using System;
using System.Collections.Generic;


namespace Jalderia.Base.Vss
{
  public class VssFailedWriter
  {
    public String WriterName;
    public String InstanceName;
    public IEnumerable<VssFailedComponent> Components;
  }
}
