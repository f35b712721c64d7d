/*
 * Windows Forms view base that stores colors and blend settings for a gradient face and border.
 * Each appearance setter stores its value and calls Invalidate so the form repaints. The two blend
 * switches share one Blend field, so whichever was turned on last decides the factors. Turning
 * either switch off leaves that field as it was. The constructor's styles make a resize repaint
 * the whole form through a double buffer.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// Form with custom border color and blending / gradient support
    /// </summary>
    public class ViewGradientForm<TPresenter> : ViewForm<TPresenter> where TPresenter : class, IPresenter
    {
        protected ViewGradientForm()
        {
            // ResizeRedraw repaints the whole client area on resize instead of only the newly
            // exposed strip. AllPaintingInWmPaint with double buffering paints once, off screen,
            // which avoids flicker.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
              ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #region Public properties
        [Browsable(true)]
        public Color FromColor
        {
            get { return fromColor; }
            set
            {
                fromColor = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        public Color ToColor
        {
            get { return toColor; }
            set
            {
                toColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The normal border color
        /// </summary>
        [Browsable(true)]
        [Description("The normal border color")]
        public Color GradientColor
        {
            get { return gradientColor; }
            set
            {
                gradientColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Whether there should be a sharp change in colors as opposed to a smooth gradient
        /// </summary>
        [Category("Appearance")]
        [Description("Will display sharp change in the colors in the face of the form.")]
        [DefaultValue(false)]
        public bool Blended
        {
            get { return blended; }
            set
            {
                // Setting the same value again returns early, so no Blend is rebuilt and no
                // repaint is requested.
                if (value == blended)
                    return;

                blended = value;

                // Factors and Positions must have equal length, with positions running from 0 to 1
                // as GDI+ requires. Here the factor is 0.45 at both edges and falls to 0.15
                // between positions 0.4 and 0.6, a symmetric curve.
                if (blended)
                    blend = new Blend
                                {
                                    Factors = new[] { 0.45F, 0.3F, 0.2F, 0.15F, 0.15F, 0.2F, 0.3F, 0.45F },
                                    Positions = new[] { 0F, 0.1F, 0.2F, 0.4F, 0.6F, 0.8F, 0.9F, 1.0F }
                                };

                Invalidate();
            }
        }

        /// <summary>
        /// Whether there should be a sharp change in colors as opposed to a smooth gradient
        /// </summary>
        [Category("Appearance")]
        [Description("Will display sharp change in the colors in the face of the form with darker header on top.")]
        [DefaultValue(false)]
        public bool BlendedWithHeader
        {
            get { return blendedWithHeader; }
            set
            {
                if (value == blendedWithHeader)
                    return;

                blendedWithHeader = value;

                // Nine stops instead of eight: the factor starts at 1.0 at the first edge and
                // drops to 0.3 by position 0.4, giving a strong starting band. It then dips to 0.2
                // and rises again to 0.45 at the far edge.
                if (blendedWithHeader)
                    blend = new Blend
                                {
                                    Factors = new[] { 1.0F, 0.9F, 0.75F, 0.65F, 0.3F, 0.2F, 0.2F, 0.3F, 0.45F },
                                    Positions = new[] { 0F, 0.1F, 0.15F, 0.2F, 0.4F, 0.6F, 0.8F, 0.9F, 1.0F }
                                };

                Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Passes straight through to ClientSize, the area inside the border.
        /// </summary>
        public Size SizeInternal
        {
            get { return ClientSize; }
            set { ClientSize = value; }
        }

        #region Private members

        private Blend blend;
        private bool blended;
        private bool blendedWithHeader;
        private Color toColor = SystemColors.Control;
        private Color fromColor = SystemColors.Control;
        private Color gradientColor = SystemColors.Control;

        #endregion
    }
}
