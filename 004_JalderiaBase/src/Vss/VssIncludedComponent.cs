/*
 * A component entry: its name, logical path and backup options, all as strings.
 */
using System;


namespace Jalderia.Base.Vss
{
  public class VssIncludedComponent
  {
    public String ComponentName;
    public String LogicalPath;
    public String BackupOptions;
  }
}
