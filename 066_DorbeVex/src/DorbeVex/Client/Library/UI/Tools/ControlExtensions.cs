using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Tools
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's UI thread: at once when already there, else through Invoke.
        /// </summary>
        public static void SafeInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
                return;
            }
            action();
        }

        /// <summary>
        /// Runs the handler with its argument on the control's UI thread.
        /// </summary>
        public static void SafeInvoke<T>(this Control control, Action<T> action, T argument)
        {
            control.SafeInvoke(() => action(argument));
        }

        /// <summary>
        /// Shows the context menu's items on the menu strip (the tool bar form of the menu) while its
        /// view has focus.
        /// </summary>
        public static void AttachToMenuStrip(this ContextMenuStrip menu, MenuStrip strip)
        {
            var items = new ToolStripItem[menu.Items.Count];
            menu.Items.CopyTo(items, 0);
            strip.Items.AddRange(items);
            strip.Tag = menu;
        }

        /// <summary>
        /// Gives the items AttachToMenuStrip moved back to the context menu.
        /// </summary>
        public static void DetachFromMenuStrip(this ContextMenuStrip menu, MenuStrip strip)
        {
            if (strip.Tag != menu)
            {
                return;
            }
            var items = new ToolStripItem[strip.Items.Count];
            strip.Items.CopyTo(items, 0);
            menu.Items.AddRange(items);
            strip.Tag = null;
        }
    }
}
