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
    /// This is a position in versions, not a reference. AddVersion re-sorts, so the version at this
    /// position can change after an add.
    /// </summary>
    private int currentIndex;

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
      versions.Add(version);
      // Sorts newest first: uploads on the 3rd, 1st and 2nd end up in the order 3rd, 2nd, 1st.
      // List.Sort is not stable, so versions with equal dates may swap places.
      versions.Sort(delegate(VersionInfo v1, VersionInfo v2)
                    {
                      return v2.DateUpload.CompareTo(v1.DateUpload);
                    });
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
