/*
 * Describes one uploaded version of a file and renders it as a display line combining its
 * formatted upload time and size.
 */
using System;
using DorbeVex.Common;
using DorbeVex.Common.Settings;
using VALSAFEN.SharedEverywhere;

namespace CalnoNo.TreeView.RecoveryProviders
{
  public class VersionInfo
  {
    public long Size;
    public DateTime DateUpload;
    public string VlistPK;
    private RecoverFileInfo parentFileInfo;

    public RecoverFileInfo ParentFileInfo
    {
      get
      {
        return parentFileInfo;
      }
      set
      {
        parentFileInfo = value;
      }
    }

    public override string ToString()
    {
      string datetime = DateUpload.ToString(Formatting.ShortDateFormat + " " + Formatting.TimeFormat);
      // Sizes of zero or below skip formatting and show a fixed under-one-kilobyte text.
      string size = Size > 0 ? Size.ToSizeString() : "< 1.00 Kb";
      return string.Format(Resources.RecoveryInfoFormat, datetime, size);
    }
  }
}
