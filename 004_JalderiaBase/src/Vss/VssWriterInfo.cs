using System;
using System.Collections.Generic;

namespace Jalderia.Base.Vss
{
  /// <summary>
  /// Serializable; renaming or removing fields can break writer data serialized earlier.
  /// </summary>
  [Serializable]
  public class VssWriterInfo
  {
    /// <summary>
    /// WriterId names the writer class; InstanceId tells apart instances of it.
    /// </summary>
    public Guid WriterId;
    public String WriterName;
    public Guid InstanceId;

    /// <summary>
    /// Instance of the writer (can happen if a service hosts multiple writers - not very common)
    /// </summary>
    public String InstanceName;

    public VssUsageType UsageType;
    public VssSourceType SourceType;
    public VssRestoreMethod RestoreMethod;
    public VssWriterRestore WriterRestore;
    public VssBackupSchema BackupSchema;
    public Boolean RebootRequired;

    /// <summary>
    /// A best guess which windows service is associated with the writer.
    /// </summary>
    public String Service;

    /// <summary>
    /// IsExcluded and IsFailed are separate flags from WriterState.
    /// </summary>
    public Boolean IsExcluded;
    public Boolean IsFailed;
    public VssWriterState WriterState;

    public IEnumerable<VssComponentInfo> Components;
    public IEnumerable<VssFileDescInfo> ExcludeFiles;
    public IEnumerable<VssFileDescInfo> Mappings;
  }
}
