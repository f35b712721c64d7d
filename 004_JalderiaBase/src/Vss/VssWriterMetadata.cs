/*
 * Pairs a writer's metadata text with its writer and instance names.
 */
using System;

namespace Jalderia.Base.Vss
{
  public class VssWriterMetadata
  {
    public String WriterMetadata;
    public String WriterName;
    public String InstanceName;
  }
}
