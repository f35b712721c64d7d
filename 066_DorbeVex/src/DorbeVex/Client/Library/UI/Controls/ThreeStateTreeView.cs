/*
 * Extends the WinForms tree view so each node's check box is a native state image with three
 * values that can be read and written from any thread. The static constructor picks the ANSI or
 * Unicode item messages once. The instance constructor loads the check images and installs them as
 * the state image list through a tree-view message. SetState and GetState pack a CheckState into
 * the state-image bits of a TVITEM, and a click on that image is routed to the virtual
 * OnClickStateIcon hook for subclasses. Painting and double buffering are adjusted by the Windows
 * version that NativeInterop reports.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Tools;
using Alphaleonis.Win32.Filesystem;
using static System.Runtime.InteropServices.Marshal;

namespace DorbeVex.Client.Library.UI.Controls
{
  using Messages = DorbeVex.Client.Library.UI.Tools.Messages;
  using TVITEM = DorbeVex.Client.Library.UI.Tools.TVITEM;
  using MaskFlag = DorbeVex.Client.Library.UI.Tools.MaskFlag;
  using StateFlag = DorbeVex.Client.Library.UI.Tools.StateFlag;

  public class ThreeStateTreeView : System.Windows.Forms.TreeView
  {
    /// <summary>
    /// Base of the Win32 tree-view message range; each TVM_ constant below is an offset from it.
    /// </summary>
    private const int TV_FIRST = 0x1100;
    private const int TVM_GETITEMA = TV_FIRST + 12;
    private const int TVM_SETITEMA = TV_FIRST + 13;
    private const int TVM_SETBKCOLOR = TV_FIRST + 29;
    private const int TVM_SETEXTENDEDSTYLE = TV_FIRST + 44;
    private const int TVM_GETITEMW = TV_FIRST + 62;
    private const int TVM_SETITEMW = TV_FIRST + 63;
    private const int TVS_EX_DOUBLEBUFFER = 0x0004;
    private const int WM_PRINTCLIENT = 0x0318;
    private const int PRF_CLIENT = 0x0004;

    private IContainer components;
    private ImageList imageListE;
    private ImageList imageListS;
    public ImageList imageListChk;
    private static readonly int TVM_SETITEM;
    private static readonly int TVM_GETITEM;
    /// <summary>
    /// Delegates to GetState and SetState, kept so Invoke can marshal those calls to the control's
    /// thread.
    /// </summary>
    private readonly System.Func<TreeNode, CheckState> getstate;
    private readonly System.Action<TreeNode, CheckState> setstate;
    //**********************************************************************************************
    static ThreeStateTreeView()
    {
      // Marshal.SystemDefaultCharSize is 1 on ANSI systems and 2 on Unicode ones, so the item get
      // and set messages match the character width used when TVITEM is marshaled.
      if(SystemDefaultCharSize == 1)//ANSI system
      {
        TVM_SETITEM = TVM_SETITEMA;
        TVM_GETITEM = TVM_GETITEMA;
        return;
      }
      TVM_SETITEM = TVM_SETITEMW;
      TVM_GETITEM = TVM_GETITEMW;
    }    
    //**********************************************************************************************
    protected ThreeStateTreeView()
    {
      InitializeComponent();
      getstate = GetState;
      setstate = SetState;
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      // UserPaint is turned on only when NativeInterop reports neither Vista nor XP; OnPaint then
      // has the native control print itself.
      if(!NativeInterop.IsWinVista && !NativeInterop.IsWinXP)
      {
        SetStyle(ControlStyles.UserPaint, true);
      }
      // Assigning through the property sends the state-image-list message, which is what puts the
      // check images beside the nodes.
      StateImageList = imageListChk;
    }
    
    #region Designer generated code
    private void InitializeComponent()
    {
      components = new Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreeStateTreeView));
      imageListChk = new ImageList(components);
      SuspendLayout();
      // imageListChk
      // 
      imageListChk.ImageSize = SystemInformation.SmallIconSize;
      imageListChk.ImageStream = (ImageListStreamer)resources.GetObject("imageListChk.ImageStream");
      imageListChk.TransparentColor = Color.Magenta;
      imageListChk.Images.SetKeyName(0, "GrayChk.bmp");
      imageListChk.Images.SetKeyName(1, "BlackChk.bmp");
      imageListChk.Images.SetKeyName(2, "BlueChk.bmp");
      imageListChk.Images.SetKeyName(3, "FlatCheckBox_Checked_Normal 16x14.bmp");
      ResumeLayout(false);
    }
    #endregion
    
    protected override void OnHandleCreated(System.EventArgs e)
    {
      // Extended styles and the background colour are sent after the base call, because they need
      // the native window handle to exist.
      base.OnHandleCreated(e);
      SetNativeTreeStyles();
      if(!NativeInterop.IsWinXP)
      {
        NativeInterop.SendMessage(Handle, TVM_SETBKCOLOR, System.IntPtr.Zero, (System.IntPtr)ColorTranslator.ToWin32(BackColor));
      }
    }
    private void SetNativeTreeStyles()
    {
      int styles = 0;
      // Double buffering is the only extended style requested; when DoubleBuffered is false, no
      // message is sent.
      if(DoubleBuffered) styles = styles|0x04;
      if(styles != 0)
      {
        // For TVM_SETEXTENDEDSTYLE the wParam is the mask of styles to change and the lParam holds
        // their new values.
        NativeInterop.SendMessage(Handle, TVM_SETEXTENDEDSTYLE, (System.IntPtr)TVS_EX_DOUBLEBUFFER, (System.IntPtr)styles);
      }
    }    
    protected override void OnPaint(PaintEventArgs e)
    {
      if(GetStyle(ControlStyles.UserPaint))
      {
        //let the native control draw itself into the paint graphics
        Message m = new Message{HWnd = Handle, Msg = WM_PRINTCLIENT, WParam = e.Graphics.GetHdc(), LParam = (System.IntPtr)PRF_CLIENT};
        // The HDC must be released before base.OnPaint, because a Graphics object cannot be used
        // while its device context is held.
        DefWndProc(ref m);
        e.Graphics.ReleaseHdc(m.WParam);
      }
      base.OnPaint(e);
    }

    #region Image handling
    /// <summary>
    /// Hides the base ImageList and sends the list directly as the normal image list (TVSIL_NORMAL,
    /// 0); setting the same list again sends nothing.
    /// </summary>
    protected new ImageList ImageList
    {
      get => imageListE;
      set
      {
        if(imageListE!=value)
        {
          imageListE = value;
          IntPtr h = imageListE!=null ? imageListE.Handle : IntPtr.Zero;
          NativeInterop.SendMessage(Handle, Messages.TVM_SETIMAGELIST, 0, h);
        }
      }
    }
    private ImageList StateImageList
    {
      get => imageListS;
      set
      {
        if(imageListS!=value)
        {
          imageListS = value;
          IntPtr h = imageListS!=null ? imageListS.Handle : IntPtr.Zero;
          // 2 is TVSIL_STATE, the list that each item's state-image bits index into.
          NativeInterop.SendMessage(Handle, Messages.TVM_SETIMAGELIST, 2, h);
        }
      }
    }
    #endregion
    #region Check StateIcons
    protected void SetState(TreeNode node,CheckState state)
    {
      // Invoke blocks until the UI thread has set the item, so callers see the new state as soon
      // as this returns.
      if(InvokeRequired)
      {
        Invoke(setstate, node, state);//must be synchronous
        return;
      }
      if(node==null) return;
      
      // State image index 0 means no image, so the CheckState value is shifted up by one: Checked
      // (1) becomes index 2, stored as 2<<12 = 0x2000 in the state-image bits.
      uint uiState = (uint)state + 1;
      TVITEM ti;
      IntPtr ptrItem1 = node.Handle;
      ti.mask = MaskFlag.TVIF_STATE|MaskFlag.TVIF_HANDLE;
      ti.State = (StateFlag)(uiState<<12);
      // Only the state-image bits are changed; the item's other state flags stay as they are.
      ti.StateMask = StateFlag.TVIS_STATEIMAGEMASK;
      ti.hItem = ptrItem1;
      ti.pszText = (IntPtr)0;
      ti.cchTextMax = 0;
      ti.iImage = 0;
      ti.iSelectedImage = 0;
      ti.cChildren = 0;
      ti.lParam = (IntPtr)0;
      NativeInterop.SendMessage(Handle, (Messages)TVM_SETITEM, 0, ref ti);
    }
    protected CheckState GetState(TreeNode node)
    {
      if(InvokeRequired)
      {
        return (CheckState)Invoke(getstate, node);//must be synchronous
      }
      // A null node, or one not attached to a tree, reads as Unchecked without a native call.
      if(node==null || node.TreeView==null) return CheckState.Unchecked;
      TVITEM ti;
      IntPtr ptrItem1 = node.Handle;
      ti.mask = MaskFlag.TVIF_STATE|MaskFlag.TVIF_HANDLE;
      ti.State = (StateFlag)0;
      ti.StateMask = StateFlag.TVIS_STATEIMAGEMASK;
      ti.hItem = ptrItem1;
      ti.pszText = (IntPtr)0;
      ti.cchTextMax = 0;
      ti.iImage = 0;
      ti.iSelectedImage = 0;
      ti.cChildren = 0;
      ti.lParam = (IntPtr)0;
      NativeInterop.SendMessage(Handle, (Messages)TVM_GETITEM, 0, ref ti);
      // Inverse of SetState: index 3 read from the state-image bits gives 3-1 = 2, which is
      // CheckState.Indeterminate.
      uint rti = (uint)ti.State>>12;
      return (CheckState)(int)(rti-1);
    }
    protected override void OnMouseClick(MouseEventArgs e)
    {
      if(e.Button!=MouseButtons.Right)
      {
        base.OnMouseClick(e);
        return;
      }
      // Right clicks select the node under the cursor and raise AfterSelect by hand. The base
      // handler, and with it the MouseClick event, is skipped for them, and any exception from the
      // selection is swallowed.
      TreeViewHitTestInfo htTest = HitTest(e.Location);
      try
      {
        if(htTest.Node!=null)
        {
          SelectedNode = htTest.Node;
          OnAfterSelect(new TreeViewEventArgs(htTest.Node));
        }
      }
      catch(System.Exception)
      {
      }
    }    
    protected override void OnClick(System.EventArgs e)
    {
      base.OnClick(e);
      // Click carries a location only when it came from the mouse; other sources pass plain
      // EventArgs and are ignored.
      MouseEventArgs mevt = e as MouseEventArgs;
      if(mevt==null) return;
      TreeViewHitTestInfo test = HitTest(mevt.Location);
      if(test.Location==TreeViewHitTestLocations.StateImage &&
        test.Node!=null)
      {
        OnClickStateIcon(test.Node);
      }
    }
    
    /// <summary>
    /// Empty hook for subclasses, called with the node whose check image was clicked.
    /// </summary>
    protected virtual void OnClickStateIcon(TreeNode tn)
    {
    }
    #endregion
    
    /// <summary>
    /// Returns the last path segment. When the path, after trailing separators are removed, ends
    /// with the ColonDoubleSeparator resource, trailing colons are cut before GetFileName and that
    /// resource is appended again.
    /// </summary>
    protected string GetShortName(string pathName)
    {
      string trimmed = pathName.TrimEnd(Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar);
      // Make sure we don't treat these roots as directories because of the '\'.
      bool isRoot = trimmed.EndsWith(Resources.ColonDoubleSeparator);
      if(isRoot)
      {
        trimmed = trimmed.TrimEnd(new []{ ':' });
      }
      string fileName = Alphaleonis.Win32.Filesystem.Path.GetFileName(trimmed);
      if(!isRoot) return fileName;
      return fileName+Resources.ColonDoubleSeparator;
    }
  }
}
