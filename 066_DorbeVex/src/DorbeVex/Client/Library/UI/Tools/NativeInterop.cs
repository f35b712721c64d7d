using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DorbeVex.Client.Library.UI.Tools
{
	/// <summary>
	/// Win32 message codes, header and custom-draw flags and struct layouts shared by the
	/// owner-drawn list and header code.
	/// </summary>
	public static class NativeInterop
	{
		public const int WM_NCLBUTTONDOWN = 161;
		public const int WM_PRINT = 791;
		public const int WM_PRINTCLIENT = 792;
		/// <summary>
		/// Added to a message code to form the reflected message sent back to the child control,
		/// e.g. 8192 + 78 gives the reflected NOTIFY value 8270.
		/// </summary>
		public const int WM_REFLECT = 8192;
		public const int WM_NOTIFY = 78;
		public const int HT_CAPTION = 2;
		public const int CDDS_PREPAINT = 1;
		public const int CDDS_ITEM = 65536;
		/// <summary>
		/// ITEM combined with PREPAINT: 65536 | 1 = 65537.
		/// </summary>
		public const int CDDS_ITEMPREPAINT = 65537;
		public const int CDRF_SKIPDEFAULT = 4;
		public const int CDRF_NOTIFYITEMDRAW = 32;
		public const int NM_FIRST = 0;
		public const int NM_CUSTOMDRAW = -12;
		public const int HDI_WIDTH = 1;
		/// <summary>
		/// Shares value 1 with HDI_WIDTH; both select the cxy field of HDITEM.
		/// </summary>
		public const int HDI_HEIGHT = 1;
		public const int HDI_TEXT = 2;
		public const int HDI_FORMAT = 4;
		public const int HDI_LPARAM = 8;
		public const int HDI_BITMAP = 16;
		public const int HDI_IMAGE = 32;
		public const int HDI_DI_SETITEM = 64;
		public const int HDI_ORDER = 128;
		public const int HDI_FILTER = 256;
		public const int HDF_LEFT = 0;
		public const int HDF_RIGHT = 1;
		public const int HDF_CENTER = 2;
		public const int HDF_JUSTIFYMASK = 3;
		public const int HDF_RTLREADING = 4;
		public const int HDF_OWNERDRAW = 32768;
		public const int HDF_STRING = 16384;
		public const int HDF_BITMAP = 8192;
		public const int HDF_BITMAP_ON_RIGHT = 4096;
		public const int HDF_IMAGE = 2048;
		public const int HDF_SORTUP = 1024;
		public const int HDF_SORTDOWN = 512;
		public const int LVM_FIRST = 4096;
		/// <summary>
		/// Message codes are LVM_FIRST plus an offset, e.g. 4096 + 31 = 4127.
		/// </summary>
		public const int LVM_GETHEADER = 4127;
		public const int LVM_GETCOLUMNORDERARRAY = 4155;
		public const int HDM_FIRST = 4608;
		/// <summary>
		/// Header messages are HDM_FIRST plus an offset, e.g. 4608 + 8 = 4616.
		/// </summary>
		public const int HDM_SETIMAGELIST = 4616;
		public const int HDM_GETIMAGELIST = 4617;
		public const int HDM_GETITEM = 4619;
		public const int HDM_SETITEM = 4620;

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The ref overload marshals HDITEM in place so HDM_GETITEM results come back into the
		/// caller's struct.
		/// </summary>
		[DllImport("user32", EntryPoint = "SendMessage")]
		public static extern IntPtr SendMessage(IntPtr Handle, int msg, IntPtr wParam, ref NativeInterop.HDITEM lParam);

		[DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
		public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, Messages msg, uint wParam, ref TVITEM lParam);

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		public static extern int SendMessage(IntPtr hWnd, Messages uMsg, uint wParam, IntPtr lParam);

		/// <summary>
		/// True for XP (5.1) and every later NT version, not only XP itself; Windows 2000 (5.0) is
		/// excluded.
		/// </summary>
		public static bool IsWinXP
		{
			get
			{
				OperatingSystem oSVersion = Environment.OSVersion;
				return oSVersion.Platform == PlatformID.Win32NT && (oSVersion.Version.Major > 5 || (oSVersion.Version.Major == 5 && oSVersion.Version.Minor == 1));
			}
		}

		/// <summary>
		/// Major version 6 and above, so this also holds on later Windows releases.
		/// </summary>
		public static bool IsWinVista
		{
			get
			{
				OperatingSystem oSVersion = Environment.OSVersion;
				return oSVersion.Platform == PlatformID.Win32NT && oSVersion.Version.Major >= 6;
			}
		}
		public enum CustomDrawDrawStateFlags
		{
			PREPAINT = 1,
			POSTPAINT,
			PREERASE,
			POSTERASE,
			ITEM = 65536,
			ITEMPREPAINT = 65537,
			ITEMPOSTPAINT = 65538,
			ITEMPREERASE = 65539,
			ITEMPOSTERASE = 65540,
			SUBITEM = 131072
		}
		public enum CustomDrawReturnFlags
		{
			DODEFAULT = 0,
			NEWFONT = 2,
			SKIPDEFAULT = 4,
			NOTIFYPOSTPAINT = 16,
			NOTIFYITEMDRAW = 32,
			/// <summary>
			/// Shares value 32 with NOTIFYITEMDRAW, so the two cannot be told apart when flags are
			/// read back.
			/// </summary>
			NOTIFYSUBITEMDRAW = 32,
			NOTIFYPOSTERASE = 64
		}
		/// <summary>
		/// Field order and types must mirror the native header item struct, since it is marshalled
		/// by layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct HDITEM
		{
			/// <summary>
			/// Only the fields whose HDI_ bits are set here are read or written by the header
			/// control.
			/// </summary>
			public int mask;

			public readonly int cxy;

			[MarshalAs(UnmanagedType.LPTStr)]
			public readonly string pszText;

			public readonly IntPtr hbm;

			public readonly int cchTextMax;

			public int fmt;

			public readonly int lParam;

			public readonly int iImage;

			public readonly int iOrder;
		}
		public enum HeaderControlNotifications
		{
			FIRST = -300,
			ITEMCHANGING = -320,
			ITEMCHANGED = -321,
			ITEMCLICK = -322,
			ITEMDBLCLICK = -323,
			DIVIDERDBLCLICK = -325,
			BEGINTRACK = -326,
			ENDTRACK = -327,
			TRACK = -328,
			GETDISPINFO = -329,
			BEGINDRAG = -310,
			ENDDRAG = -311,
			FILTERCHANGE = -312,
			FILTERBTNCLICK = -313
		}
		/// <summary>
		/// Several names alias the same code, e.g. ODFINDITEM and ODFINDITEMW are both -179, so
		/// switch statements cannot list both.
		/// </summary>
		public enum ListViewNotifications
		{
			FIRST = -100,
			LAST = -199,
			ITEMCHANGING = -100,
			ITEMCHANGED = -101,
			INSERTITEM = -102,
			DELETEITEM = -103,
			DELETEALLITEMS = -104,
			BEGINLABELEDITW = -175,
			ENDLABELEDITW = -176,
			COLUMNCLICK = -108,
			BEGINDRAG = -109,
			BEGINRDRAG = -111,
			ODCACHEHINT = -113,
			ODFINDITEMA = -152,
			ODFINDITEMW = -179,
			ITEMACTIVATE = -114,
			ODSTATECHANGED = -115,
			ODFINDITEM = -179,
			HOTTRACK = -121,
			GETDISPINFOA = -150,
			GETDISPINFOW = -177,
			SETDISPINFOA = -151,
			MARQUEEBEGIN = -156,
			SETDISPINFOW = -178,
			BEGINLABELEDIT = -175,
			ENDLABELEDIT = -176,
			GETDISPINFO = -177,
			SETDISPINFO = -178,
			BEGINSCROLL = -180,
			ENDSCROLL = -181
		}
		/// <summary>
		/// Layout must match the native custom-draw header; NMLVCUSTOMDRAW embeds it as its first
		/// field so the same pointer can be read as either.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct NMCUSTOMDRAW
		{
			public NativeInterop.NMHDR hdr;

			public int dwDrawStage;

			public IntPtr hdc;

			public RECT rc;

			public IntPtr dwItemSpec;

			public int uItemState;

			/// <summary>
			/// Declared as int, not pointer-sized, so on 64-bit the native field width differs.
			/// </summary>
			public int lItemlParam;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct NMHDR
		{
			public IntPtr hwndFrom;

			public IntPtr idFrom;

			public int code;
		}
		[StructLayout(LayoutKind.Sequential)]
		public struct NMLVCUSTOMDRAW
		{
			public NativeInterop.NMCUSTOMDRAW nmcd;

			public int clrText;

			public int clrTextBk;

			public int iSubItem;

			public int dwItemType;

			public int clrFace;

			public int iIconEffect;

			public int iIconPhase;

			public int iPartId;

			public int iStateId;

			public RECT rcText;

			public uint uAlign;
		}
		public enum NotificationMessages
		{
			FIRST,
			CUSTOMDRAW = -12,
			NCHITTEST = -14
		}
		/// <summary>
		/// Each value is WM_REFLECT (8192) plus the original message code.
		/// </summary>
		public enum ReflectedMessages
		{
			_BASE = 8192,
			COMMAND = 8465,
			CTLCOLORBTN = 8501,
			CTLCOLOREDIT = 8499,
			CTLCOLORDLG = 8502,
			CTLCOLORLISTBOX = 8500,
			CTLCOLORMSGBOX = 8498,
			CTLCOLORSCROLLBAR = 8503,
			CTLCOLORSTATIC = 8504,
			CTLCOLOR = 8217,
			DRAWITEM = 8235,
			MEASUREITEM = 8236,
			DELETEITEM = 8237,
			VKEYTOITEM = 8238,
			CHARTOITEM = 8239,
			COMPAREITEM = 8249,
			HSCROLL = 8468,
			VSCROLL = 8469,
			PARENTNOTIFY = 8720,
			NOTIFY = 8270
		}
	}
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		/// <summary>
		/// Private, so outside code builds a RECT with an object initializer; field order must
		/// remain Left, Top, Right, Bottom to match the native layout.
		/// </summary>
		private RECT(int left, int top, int right, int bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}
	}
}
