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
    }
}
