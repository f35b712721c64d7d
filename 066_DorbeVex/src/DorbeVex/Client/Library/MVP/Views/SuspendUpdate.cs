/*
 * Extension methods for WinForms controls that pause and restart painting by passing message 11
 * straight to the window's default procedure, toggling an ISuspendable flag along with it, and
 * that find a control's top-level ancestor as an ISuspendable.
 */
using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.MVP.Views
{
    public static class SuspendUpdate
    {
        public static ISuspendable GetSuspendableRoot(this Control control)
        {
            // This stays null when the control has no parent, so a top-level control yields null
            // even if it implements ISuspendable itself.
            Control parent = null;

            // For a button in a panel on a form, the loop visits the panel, then the form, and
            // stops because the form has no parent.
            while (control.Parent != null)
            {
                parent = control.Parent;
                control = parent;
            }

            return parent as ISuspendable;
        }

        //Flicker-Free updates
        //http://social.msdn.microsoft.com/forums/en-US/wpf/thread/79e67062-8a2e-45e4-80ae-5c47011027b3/
        public static void SuspendDrawing(this Control control)
        {
            // Reading Handle on a disposed control throws ObjectDisposedException, and that case
            // is silently ignored.
            try
            {
                ISuspendable suspendableControl = control as ISuspendable;

                if (suspendableControl != null)
                {
                    suspendableControl.IsSuspended = true;
                }

                // The wParam is zero here; ResumeDrawing sends the same message with 1.
                Message message = Message.Create(control.Handle, 11, IntPtr.Zero, IntPtr.Zero);

                NativeWindow window = NativeWindow.FromHandle(control.Handle);

                window.DefWndProc(ref message);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public static void ResumeDrawing(this Control control)
        {
            try
            {
                ISuspendable suspendableControl = control as ISuspendable;

                if (suspendableControl != null)
                {
                    suspendableControl.IsSuspended = false;
                }

                var wParam = new IntPtr(1);

                Message message = Message.Create(control.Handle, 11, wParam, IntPtr.Zero);

                NativeWindow window = NativeWindow.FromHandle(control.Handle);

                window.DefWndProc(ref message);

                // Refresh redraws everything that changed while drawing was suspended.
                control.Refresh();
            }
            catch (ObjectDisposedException)
            {
                //Ignore.
            }
        }
    }
}
