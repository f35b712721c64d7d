using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalnoNo.TreeView.RecoveryProviders
{
  /// <summary>
  /// Holds every uploaded version of one file, kept newest first, plus a position marking the
  /// current one.
  /// </summary>
  public class RecoverFileInfo
  {
    /// <summary>
    /// This is a position in versions, not a reference. Until a version is set, it marks the newest;
    /// once one is set, AddVersion re-sorts and then moves this position so it still marks it.
    /// </summary>
    private int currentIndex;
    private bool currentSet;

    public string FullPath
    {
      get
      {
        return fullPath;
      }
      set
      {
        fullPath = value;
      }
    }

    /// <summary>
    /// Gets file name.
    /// </summary>
    public string FileName
    {
      get
      {
        return Path.GetFileName(fullPath);
      }
    }

    /// <summary>
    /// Gets file extension
    /// </summary>
    public string FileExtension
    {
      get
      {
        return Path.GetExtension(fullPath);
      }
    }

    public VersionInfo CurrentVersion
    {
      get
      {
        // Throws ArgumentOutOfRangeException until at least one version has been added.
        return versions[currentIndex];
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value");
        }
        // Contains uses reference equality, because VersionInfo does not override Equals.
        if (!versions.Contains(value))
        {
          throw new ArgumentException(string.Format("Version [{0}] not found", value), "value");
        }
        currentIndex = versions.IndexOf(value);
        currentSet = true;
      }
    }

    public void AddVersion(VersionInfo version)
    {
      if (version == null)
      {
        throw new ArgumentNullException("version");
      }
      // Reference check only. Two distinct objects with equal fields are both accepted.
      if (versions.Contains(version))
      {
        throw new ArgumentException(string.Format("Version [{0}] already exsists", version), "version");
      }
      VersionInfo current = currentSet ? versions[currentIndex] : null;
      versions.Add(version);
      // Sorts newest first: uploads on the 3rd, 1st and 2nd end up in the order 3rd, 2nd, 1st.
      // List.Sort is not stable, so versions with equal dates may swap places.
      versions.Sort(delegate(VersionInfo v1, VersionInfo v2)
                    {
                      return v2.DateUpload.CompareTo(v1.DateUpload);
                    });
      if (current != null)
      {
        currentIndex = versions.IndexOf(current);
      }
    }

    public VersionInfo[] Versions
    {
      get
      {
        // Returns a copy, so callers cannot reorder or change the internal list.
        return versions.ToArray();
      }
    }

    public override string ToString()
    {
      return FullPath;
    }

    #region Private Members

    private string fullPath;
    private List<VersionInfo> versions = new List<VersionInfo>();

    #endregion

  }
}
