using System.Windows.Forms;
using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The client's message box: MessageBox with the application caption unless one is given.
    /// </summary>
    public static class ElriVia
    {
        public static DialogResult Show(IWin32Window owner, string text, ElriViaButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, ApplicationSettings.ApplicationCaption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, ApplicationSettings.ApplicationCaption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, ElriViaButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, ToMessageBoxButtons(buttons), icon);
        }

        /// <summary>
        /// The pages pass null as details; given details are shown under the message.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, ElriViaButtons buttons, MessageBoxIcon icon, string details)
        {
            return Show(owner, details == null ? text : text + "\n\n" + details, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return owner == null
                ? MessageBox.Show(text, caption, buttons, icon)
                : MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// MessageBox has no Retry/Ignore pair; RetryIgnore shows Abort, Retry and Ignore.
        /// </summary>
        private static MessageBoxButtons ToMessageBoxButtons(ElriViaButtons buttons)
        {
            switch (buttons)
            {
                case ElriViaButtons.OKCancel:
                    return MessageBoxButtons.OKCancel;
                case ElriViaButtons.AbortRetryIgnore:
                case ElriViaButtons.RetryIgnore:
                    return MessageBoxButtons.AbortRetryIgnore;
                case ElriViaButtons.YesNoCancel:
                    return MessageBoxButtons.YesNoCancel;
                case ElriViaButtons.YesNo:
                    return MessageBoxButtons.YesNo;
                case ElriViaButtons.RetryCancel:
                    return MessageBoxButtons.RetryCancel;
                default:
                    return MessageBoxButtons.OK;
            }
        }
    }
}
