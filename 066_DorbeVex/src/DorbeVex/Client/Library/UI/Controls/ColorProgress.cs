using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
    /// <summary>
    /// The recovery progress bar of CalnoNo's RecoverProgress, which the first commit does not hold:
    /// a bar filled from Minimum to Value over the range to Maximum.
    /// </summary>
    public class ColorProgress : Control
    {
        private long minimum;
        private long maximum = 100;
        private long value;

        public ColorProgress()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public long Minimum
        {
            get { return minimum; }
            set { minimum = value; Invalidate(); }
        }

        public long Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public long Value
        {
            get { return value; }
            set { this.value = Math.Max(minimum, Math.Min(maximum, value)); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            long range = maximum - minimum;
            int width = range <= 0 ? 0 : (int)((value - minimum) * (Width - 1) / range);
            using (var brush = new SolidBrush(SystemColors.Highlight))
                e.Graphics.FillRectangle(brush, 0, 0, width, Height - 1);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }
    }
}
