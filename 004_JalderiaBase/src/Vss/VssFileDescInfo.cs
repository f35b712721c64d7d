using System;


namespace Jalderia.Base.Vss
{
  /// <summary>
  /// Serializable: renaming or removing fields can break data serialized earlier.
  /// </summary>
  [Serializable]
  public class VssFileDescInfo
  {
    /// <summary>
    /// Path and FileSpec hold the unexpanded form; ExpandedPath and FinalPathName hold resolved
    /// results.
    /// </summary>
    public String Path;
    public String FileSpec;
    /// <summary>
    /// When true, FileSpec also matches files in subdirectories of Path.
    /// </summary>
    public Boolean Recursive;
    public String AlternateLocation;
    public VssFileSpecBackupType BackupType;

    /// <summary>
    /// Indicates if the file description is excluded from the backup command.
    /// </summary>
    public bool IsExcluded;

    /// <summary>
    /// The actual location of the query path after any environment or volume expansion.
    /// </summary>
    public string ExpandedPath;

    /// <summary>
    /// The path name of the volume that the expanded path in a <see cref="AffectedVolumePathName"/>
    /// resides on.
    /// </summary>
    public string AffectedVolume;

    /// <summary>
    /// The volume path name (or drive letter) where the file desc is residing on.
    /// </summary>
    public string AffectedVolumePathName;

    /// <summary>
    /// The full path of the file set / file without any
    /// VSS variables or environment varables.
    /// It represents the relative path of the file set 
    /// in the context of a <see cref="AffectedVolumePathName"/>
    /// </summary>
    public string FinalPathName;
  }
}
