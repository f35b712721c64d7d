/*
 * A ListView that paints with double buffering and, when user painting is on, has the native
 * control render its client area onto the paint surface before the base paint runs.
 */
using DorbeVex.Client.Library.UI.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
    public class DbListView : ListView
    {
        public DbListView()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // User painting is turned on only when NativeInterop.IsWinXP is false, and OnPaint
            // checks this style.
            if (!NativeInterop.IsWinXP)
                this.SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (this.GetStyle(ControlStyles.UserPaint))
            {
                // Prevent the default background from being drawn.
                Message m = new Message();
                m.HWnd = this.Handle;
                m.Msg = 792;  // WM_PRINTCLIENT;
                // The device context borrowed here must be released after the native call.
                m.WParam = e.Graphics.GetHdc();
                m.LParam = (IntPtr)4;
                this.DefWndProc(ref m);
                e.Graphics.ReleaseHdc(m.WParam);
            }

            base.OnPaint(e);
        }
    }
}
