/*
 * Holds one recoverable item's path, upload time, size and VlistPK as plain settable data, with no
 * checks on any value.
 */
using System;

namespace CalnoNo.TreeView.RecoveryProviders
{
  public class RecoveryInfo
  {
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

    public DateTime DateUpload;
    public long Size;
    public string VlistPK;

    #region Private Members

    private string fullPath;

    #endregion
  }
}
