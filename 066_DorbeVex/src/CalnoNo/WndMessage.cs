/*
 * Sends a window message to every top-level window whose title matches exactly, walking through
 * them with FindWindowEx from the previous match.
 */
using System;
using System.Runtime.InteropServices;

using DorbeVex.Common;

namespace CalnoNo
{
    public sealed class WndMessage
    {
        [DllImport("user32.dll")]
        public static extern Int32 SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, Int32 lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        public static void SendMessagesToWindowByWindowName(string WindowName, int Msg, int wParam, int lParam)
        {
            IntPtr wnd = IntPtr.Zero;
            while ((wnd = FindWindowEx(IntPtr.Zero, wnd, null, WindowName)) != IntPtr.Zero)
            {
                // SendMessage waits for each window to handle the message before the next search
                // runs.
                SendMessage(wnd, Msg, wParam, lParam);
            }
        }

        public static void SendMessagesToLiveProtect()
        {
            // Targets windows titled with the application caption, a space and the live-protect
            // resource name, and sends message 1077 with zero parameters.
            SendMessagesToWindowByWindowName(
                DorbeVex.Common.Settings.Application.ApplicationCaption + " " + Properties.Resources.LiveProtect_Name,
                1077,
                0, 0);
        }
    }
}
