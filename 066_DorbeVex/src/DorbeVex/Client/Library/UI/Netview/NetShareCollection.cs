using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alphaleonis.Win32.Filesystem;

namespace DorbeVex.Client.Library.UI.Netview
{
  /// <summary>
  /// SERVER_INFO_101 of NetServerEnum: one computer of the network neighbourhood.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct SERVER_INFO_101
  {
    public int sv101_platform_id;
    public string sv101_name;
    public int sv101_version_major;
    public int sv101_version_minor;
    public int sv101_type;
    public string sv101_comment;
  }

  /// <summary>
  /// One share of a computer, as NetShareEnum (level 1) lists it.
  /// </summary>
  public class NetShare
  {
    public NetShare(string server, string netName, ShareType shareType)
    {
      Server = server;
      NetName = netName;
      ShareType = shareType;
    }

    public string Server { get; private set; }

    public string NetName { get; private set; }

    public ShareType ShareType { get; private set; }

    /// <summary>
    /// Disk shares, the hidden administrative ones (C$) included.
    /// </summary>
    public bool IsFileSystem
    {
      get { return (ShareType & ~ShareType.Special) == ShareType.Disk; }
    }

    /// <summary>
    /// The share's folder, \\server\share.
    /// </summary>
    public DirectoryInfo Root
    {
      get { return IsFileSystem ? new DirectoryInfo(string.Format(@"\\{0}\{1}", Server, NetName)) : null; }
    }
  }

  /// <summary>
  /// The shares of one computer and the computers of the network, through the Windows network
  /// API (netapi32). Where that API is missing the calls throw, and the share dialog shows the error.
  /// </summary>
  public class NetShareCollection : List<NetShare>
  {
    private const int MAX_PREFERRED_LENGTH = -1;
    private const int NERR_Success = 0;
    private const int ERROR_MORE_DATA = 234;
    private const uint SV_TYPE_ALL = 0xFFFFFFFF;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHARE_INFO_1
    {
      public string shi1_netname;
      public int shi1_type;
      public string shi1_remark;
    }

    [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
    private static extern int NetServerEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
      out int entriesread, out int totalentries, uint servertype, string domain, IntPtr resumeHandle);

    [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
    private static extern int NetShareEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
      out int entriesread, out int totalentries, ref int resumeHandle);

    [DllImport("netapi32.dll")]
    private static extern int NetApiBufferFree(IntPtr buffer);

    /// <summary>
    /// All computers of the domain (null: the primary domain).
    /// </summary>
    public static List<SERVER_INFO_101> GetServersAll(string domain)
    {
      IntPtr buffer;
      int read, total;
      int result = NetServerEnum(null, 101, out buffer, MAX_PREFERRED_LENGTH, out read, out total, SV_TYPE_ALL, domain, IntPtr.Zero);
      if (result != NERR_Success && result != ERROR_MORE_DATA) throw new System.ComponentModel.Win32Exception(result);
      try
      {
        return ReadArray<SERVER_INFO_101>(buffer, read);
      }
      finally
      {
        NetApiBufferFree(buffer);
      }
    }

    /// <summary>
    /// The shares of one computer.
    /// </summary>
    public static NetShareCollection GetShares(string server)
    {
      IntPtr buffer;
      int read, total, resume = 0;
      int result = NetShareEnum(server, 1, out buffer, MAX_PREFERRED_LENGTH, out read, out total, ref resume);
      if (result != NERR_Success && result != ERROR_MORE_DATA) throw new System.ComponentModel.Win32Exception(result);
      try
      {
        var shares = new NetShareCollection();
        foreach (var info in ReadArray<SHARE_INFO_1>(buffer, read))
        {
          shares.Add(new NetShare(server, info.shi1_netname, (ShareType)info.shi1_type));
        }
        return shares;
      }
      finally
      {
        NetApiBufferFree(buffer);
      }
    }

    private static List<T> ReadArray<T>(IntPtr buffer, int count)
    {
      var items = new List<T>(count);
      int size = Marshal.SizeOf(typeof(T));
      for (int i = 0; i < count; i++)
      {
        items.Add((T)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (long)i * size), typeof(T)));
      }
      return items;
    }
  }
}
