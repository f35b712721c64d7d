using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Tools
{
    /// <summary>
    /// Sizes saved at the default 96 DPI and shown at the control's DPI.
    /// </summary>
    public static class DpiTools
    {
        private const float DefaultDpi = 96f;

        public static int ToDefaultDpi(Control control, int value)
        {
            return (int)System.Math.Round(value * DefaultDpi / CurrentDpi(control));
        }

        public static int ToCurrentDpi(Control control, int value)
        {
            return (int)System.Math.Round(value * CurrentDpi(control) / DefaultDpi);
        }

        /// <summary>
        /// Scales the fixed-pixel sizes WinForms leaves alone (list column widths, tree item
        /// heights) of the control and its children to the control's DPI.
        /// </summary>
        public static void FixControlsRecurs(Control control)
        {
            float scale = CurrentDpi(control) / DefaultDpi;
            if (scale == 1f)
            {
                return;
            }
            foreach (Control child in control.Controls)
            {
                var list = child as ListView;
                if (list != null)
                {
                    foreach (ColumnHeader column in list.Columns)
                    {
                        column.Width = (int)(column.Width * scale);
                    }
                }
                var tree = child as TreeView;
                if (tree != null)
                {
                    tree.ItemHeight = (int)(tree.ItemHeight * scale);
                }
                FixControlsRecurs(child);
            }
        }

        private static float CurrentDpi(Control control)
        {
            using (Graphics graphics = control.CreateGraphics())
            {
                return graphics.DpiX;
            }
        }
    }
}
