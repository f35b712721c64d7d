/*
 * Extends the WinForms TreeView with a per-node state image, which is kept in the native item's
 * state bits and read and written with TVM_GETITEM and TVM_SETITEM. Both image lists are passed to
 * the native control with TVM_SETIMAGELIST. Clicks are hit-tested, and a press on a state icon
 * goes through the overridable OnClickStateIcon, which raises ClickStateIcon. Calls made from
 * other threads are marshalled to the UI thread through cached delegates.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CalnoNo.TreeView
{
    public class StateTreeView : System.Windows.Forms.TreeView
    {
        /// <summary>
        /// Delegates that Invoke uses to run GetState or SetState again on the UI thread.
        /// </summary>
        private readonly DorbeVex.Common.Extensions.Func<uint, TreeNode> getNodeState;
        private readonly DorbeVex.Common.Extensions.Action<TreeNode, uint> setNodeState;

        private ImageList imageList;
        private ImageList stateImageList;

        private const int TVM_GETITEMA = 4364;
        private const int TVM_GETITEMW = 4414;
        private const int TVM_SETITEMA = 4365;
        private const int TVM_SETITEMW = 4415;

        private const uint TVSIL_NORMAL = 0;
        private const uint TVSIL_STATE = 2;

        private static readonly int TVM_GETITEM;
        private static readonly int TVM_SETITEM;

        /// <summary>
        /// Chooses the ANSI or Unicode item messages once, based on the platform's default
        /// character size; a size of 1 byte selects ANSI.
        /// </summary>
        static StateTreeView()
        {
            if (Marshal.SystemDefaultCharSize == 1)
            {
                TVM_GETITEM = TVM_GETITEMA;
                TVM_SETITEM = TVM_SETITEMA;
            }
            else // Unicode
            {
                TVM_GETITEM = TVM_GETITEMW;
                TVM_SETITEM = TVM_SETITEMW;
            }
        }

        public StateTreeView()
        {
            getNodeState = GetState;
            setNodeState = SetState;
        }

        [DllImport("User32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, Messages msg, uint wParam, ref TVITEM lParam);

        [DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hWnd, Messages uMsg, uint wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, Messages msg, uint wParam, ref TV_HITTESTINFO lParam);

        public ImageList StateImageList
        {
            get { return stateImageList; }
            set
            {
                // Only a different list is sent. Reading Handle creates the control's window if it
                // does not exist yet.
                if (stateImageList != value)
                {
                    stateImageList = value;
                    SendMessage(Handle, Messages.TVM_SETIMAGELIST, TVSIL_STATE, stateImageList != null ? stateImageList.Handle : IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Because this property is declared here, it hides TreeView.ImageList; a caller holding a
        /// base TreeView reference reaches the WinForms property instead.
        /// </summary>
        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                if (imageList != value)
                {
                    imageList = value;
                    SendMessage(Handle, Messages.TVM_SETIMAGELIST, TVSIL_NORMAL, imageList != null ? imageList.Handle : IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// The index goes into bits 12 to 15 of the item state, the bits TVIS_STATEIMAGEMASK
        /// (0xF000) selects, so only the state image changes. Example: state 2 is sent as 0x2000.
        /// </summary>
        public void SetState(TreeNode node, uint state)
        {
            if (InvokeRequired)
            {
                // Invoke waits for the UI thread, so the state is set before the call returns.
                Invoke(setNodeState, node, state);
                return;
            }

            if (node == null)
                return;

            IntPtr hItem = node.Handle;

            var tvItem = new TVITEM {
                mask = MaskFlag.TVIF_HANDLE | MaskFlag.TVIF_STATE,
                State = (StateFlag)(state << 12),
                StateMask = StateFlag.TVIS_STATEIMAGEMASK,
                hItem = hItem,
                pszText = IntPtr.Zero,
                cchTextMax = 0,
                iImage = 0,
                iSelectedImage = 0,
                cChildren = 0,
                lParam = IntPtr.Zero
            };
            IntPtr result = SendMessage(Handle, (Messages)TVM_SETITEM, (uint)0, ref tvItem);
        }

        /// <summary>
        /// Reads the same bits back, so 0x2000 gives 2. A null node gives 0, which means no state
        /// image.
        /// </summary>
        public uint GetState(TreeNode node)
        {
            if (InvokeRequired)
                return (uint)Invoke(getNodeState, node);

            if (node == null)
                return 0;

            IntPtr hItem = node.Handle;

            var tvItem = new TVITEM {
                mask = MaskFlag.TVIF_HANDLE | MaskFlag.TVIF_STATE,
                State = 0,
                StateMask = StateFlag.TVIS_STATEIMAGEMASK,
                hItem = hItem,
                pszText = IntPtr.Zero,
                cchTextMax = 0,
                iImage = 0,
                iSelectedImage = 0,
                cChildren = 0,
                lParam = IntPtr.Zero
            };
            IntPtr result = SendMessage(Handle, (Messages)TVM_GETITEM, 0, ref tvItem);
            return ((uint)tvItem.State >> 12);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // TVM_HITTEST expects client coordinates, so the screen mouse position is converted
            // first; the control fills in flags and the item handle.
            var hitTestInfo = new TV_HITTESTINFO() { pt = PointToClient(MousePosition) };
            SendMessage(Handle, Messages.TVM_HITTEST, (uint)0, ref hitTestInfo);

            if ((hitTestInfo.flags & TVHit.OnItemStateIcon) == TVHit.OnItemStateIcon)
            {
                TreeNode node = NodeFromHandle(hitTestInfo.hItem);
                if (node != null)
                    OnClickStateIcon(node);
            }
        }

        /// <summary>
        /// Reaches TreeView's non-public NodeFromHandle by reflection on every call, to map a
        /// native item handle back to its TreeNode.
        /// </summary>
        private TreeNode NodeFromHandle(IntPtr handle)
        {
            Type t = typeof(System.Windows.Forms.TreeView);
            MethodInfo m = t.GetMethod("NodeFromHandle", BindingFlags.NonPublic | BindingFlags.Instance);
            return (TreeNode)m.Invoke(this, new object[] { handle });
        }

        public class ClickStateIconEventArgs : EventArgs
        {
            private readonly TreeNode node;

            public ClickStateIconEventArgs(TreeNode node)
            {
                this.node = node;
            }

            public TreeNode Node
            {
                get { return node; }
            }
        }

        /// <summary>
        /// Raises ClickStateIcon when there are subscribers; RecursiveFSTreeView overrides this so
        /// that the node is also toggled.
        /// </summary>
        protected virtual void OnClickStateIcon(TreeNode node)
        {
            if (clickStateIcon != null)
            {
                var v = new ClickStateIconEventArgs(node);
                clickStateIcon(this, v);
            }
        }

        #region События и вызов событий

        private DorbeVex.Common.Extensions.Action<object, ClickStateIconEventArgs> clickStateIcon;

        public event DorbeVex.Common.Extensions.Action<object, ClickStateIconEventArgs> ClickStateIcon
        {
            // Adding and removing a handler both lock on this control, so concurrent subscriptions
            // cannot overwrite each other's delegate.
            add
            {
                lock (this)
                {
                    clickStateIcon += value;
                }
            }
            remove
            {
                lock (this)
                {
                    clickStateIcon -= value;
                }
            }
        }
        #endregion

        #region External methods and structures

        internal enum Messages : uint
        {
            /// <summary>
            /// Base of the tree-view message range; the other members are offsets from it.
            /// </summary>
            TV_FIRST = 0x1100, // 4352

            TVM_SETIMAGELIST = TV_FIRST + 9, // 4361
            TVM_GETNEXTITEM = TV_FIRST + 10, // 4362
            TVM_HITTEST = TV_FIRST + 17, // 4369

            TVM_SETITEMW = TV_FIRST + 63, // 4415
        }

        /// <summary>
        /// The field order must match the native TVITEM structure, because the struct is passed by
        /// reference to SendMessage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 8)]
        internal struct TVITEM
        {
            public MaskFlag mask;
            public IntPtr hItem;
            public StateTreeView.StateFlag State;
            public StateTreeView.StateFlag StateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct TV_HITTESTINFO
        {
            public Point pt;
            public TVHit flags;
            public IntPtr hItem;
        }

        [Flags]
        internal enum MaskFlag : uint
        {
            TVIF_HANDLE = 0x0010,
            TVIF_STATE = 0x0008,
        }

        [Flags]
        internal enum StateFlag : uint
        {
            TVIS_BOLD = 0x0010,
            TVIS_STATEIMAGEMASK = 0xf000,
        }

        [Flags]
        internal enum TVHit
        {
            NoWhere = 0x0001,
            OnItemIcon = 0x0002,
            OnItemLabel = 0x0004,
            OnItemIndent = 0x0008,
            OnItemButton = 0x0010,
            OnItemRight = 0x0020,
            OnItemStateIcon = 0x0040,

            /// <summary>
            /// Matches a hit on the item's icon, label or state icon.
            /// </summary>
            OnItem = OnItemIcon | OnItemLabel | OnItemStateIcon,

            Above = 0x0100,
            Below = 0x0200,
            ToRight = 0x0400,
            ToLeft = 0x0800,
        }
        #endregion
    }
}
