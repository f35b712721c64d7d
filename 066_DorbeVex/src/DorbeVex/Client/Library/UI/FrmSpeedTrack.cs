using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    public class FrmSpeedTrack : VALSAFENForm
    {
        #region public classes
        /// <summary>
        /// Turns a time-ordered speed history into screen points, leaving a 50 px margin on the
        /// left for the scale.
        /// </summary>
        public class Graph
        {
            #region private data
            private readonly IList<KeyValuePair<DateTime,long>> data;
            private double smallestDateStep;
            private long maxSpeed;
            private PointF maxSpeedPoint;
            private PointF[] points;
            #endregion private data

            public Graph(IList<KeyValuePair<DateTime, long>> data)
            {
                this.data = data;
                // Pre calculate some var
                calculateVariables();
            }
            #region public properties
            /// <summary>
            /// At least one positive speed is needed; otherwise yratio is zero and the points
            /// cannot be scaled.
            /// </summary>
            public bool CanBuild
            {
                get
                {
                    return maxSpeed > 0;
                }
            }
            public long MaxSpeed
            {
                get
                {
                    return maxSpeed;
                }
            }
            /// <summary>
            /// This is the shortest gap in seconds between neighbouring samples. With a single
            /// sample it stays double.MaxValue.
            /// </summary>
            public double SmallestDateStep
            {
                get
                {
                    return smallestDateStep;
                }
            }
            public PointF[] Points
            {
                get
                {
                    return points;
                }
            }
            public PointF MaxSpeedPoint
            {
                get
                {
                    return maxSpeedPoint;
                }
            }
            #endregion public properties
            #region private methods
            private void calculateVariables()
            {
                smallestDateStep = double.MaxValue;
                maxSpeed = 0;
                DateTime lastDate = default(DateTime);
                foreach (var pair in data)
                {
                    // default(DateTime) marks "no sample yet", so a sample stamped with that exact
                    // value would be taken as the first one again.
                    if (lastDate == default(DateTime))
                    {
                        lastDate = pair.Key;
                        maxSpeed = pair.Value;
                        continue;
                    }
                    // This assumes the keys are in ascending order; a zero gap is not taken as
                    // smallestDateStep.
                    double currentDateDiff = (pair.Key - lastDate).TotalSeconds;
                    if (currentDateDiff > 0 && currentDateDiff < smallestDateStep)
                    {
                        smallestDateStep = currentDateDiff;
                    }
                    if (pair.Value > maxSpeed)
                    {
                        maxSpeed = pair.Value;
                    }
                    lastDate = pair.Key;
                }
            }
            #endregion private methods
            #region public methods
            public void CalculatePoints(int width,int height,byte maxPoints)
            {
                // The vertical range is height-50 px for maxSpeed. For example, height 266 and
                // maxSpeed 2160 gives 10 per pixel.
                float yratio = ((float)maxSpeed) / (float)(height-50);
                // maxPoints samples share the width minus the 50 px margin; with width 484 and 100
                // points that is 4.34 px each.
                float xratio = ((float)width - 50) / (byte)maxPoints;
                points = new PointF[data.Count];
                maxSpeedPoint = new PointF();
                int i = 0;
                DateTime firstDate = default(DateTime);
                foreach (var o in data)
                {
                    float x = i * xratio + 50;
                    // y is measured up from 30 px above the bottom edge, so the highest speed
                    // lands 20 px below the top.
                    float y = height - 30 - o.Value / yratio;
                    if (i == 0)
                    {
                        points[0] = new PointF(x, y);
                        if (o.Value == maxSpeed)
                        {
                            maxSpeedPoint = points[0];
                        }
                        firstDate = o.Key;
                        ++i;
                        continue;
                    }
                    // The x position is stretched by how much larger this gap is than the smallest
                    // gap. It is not added to the previous point's x.
                    x = (float)(x * (o.Key - firstDate).TotalSeconds / smallestDateStep);
                    points[i] = new PointF(x, y);
                    firstDate = o.Key;
                    // Only the first sample that reaches maxSpeed is recorded. When index 0 holds
                    // the maximum, it was recorded above.
                    if (maxSpeedPoint == default(PointF) && o.Value == maxSpeed)
                    {
                        maxSpeedPoint = points[i];
                    }
                    ++i;
                }
            }
            #endregion public methods
        }

        #endregion public clases


        #region private data
        private readonly SpeedHistory dal;
        private System.ComponentModel.IContainer components;
        #endregion private data

        #region public constructor
        public FrmSpeedTrack(SpeedHistory speedHistory)
            :base()
        {
            this.dal = speedHistory;
            InitializeComponent();
            // The history can raise this event on any thread; Invalidate only queues a repaint.
            this.dal.ValueAdded += new Action(dal_ValueAdded);
        }
        #endregion public constructor

        void dal_ValueAdded()
        {
            Invalidate();
        }
        #region events handling
        private void SpeedMeter_Paint(object sender, PaintEventArgs e)
        {
            HatchBrush hb = new HatchBrush(HatchStyle.Cross, Color.Green, Color.Black);
            // The background grid starts at x=50 so that the scale column stays black.
            e.Graphics.FillRectangle(hb, 50, 0, Width, Height);
            e.Graphics.DrawLine(Pens.White, 50, 0, 50, Height);
            IList<KeyValuePair<DateTime, long>> data = dal.History;
            if (data.Count == 0)
            {
                return;
            }
            Graph g = new Graph(data);
            if (!g.CanBuild)
            {
                return;
            }
            // dal.Size sets how many slots the width is divided into, which fixes the horizontal
            // spacing.
            g.CalculatePoints(Width, Height,dal.Size);
            if (g.Points.Length > 1)
            {
                e.Graphics.DrawLines(new Pen(Color.Lime, 1.0f), g.Points);
            }
            else
            {
                // A single sample is drawn as a 3 px dot, because DrawLines needs at least two
                // points.
                e.Graphics.FillEllipse(Brushes.Lime, g.Points[0].X - 1, g.Points[0].Y - 1, 3, 3);
            }
            drawScale(e, g.MaxSpeed, g.MaxSpeedPoint);
        }
        #endregion events handling
        #region private methods
        private void drawScale(PaintEventArgs e, long maxSpeed,PointF maxSpeedPoint)
        {
            // The scale has four marks, spread evenly between the max point's y (full speed) and
            // the baseline at Height-30 (zero): f1 is max, f3 is 3/4, f2 is 1/2 and f4 is 1/4.
            float f1 = maxSpeedPoint.Y;
            float f2 = (f1 + Height - 30) / 2;
            float f3 = (f1 + f2) / 2;
            float f4 = (f2 + Height - 30) / 2;
            // The labels are shifted up 7 px so that the 7 pt text sits centred on its tick.
            e.Graphics.DrawString(maxSpeed.ToSpeedString(), new Font("Tahoma", 7.0f), Brushes.White, 1, f1 - 7);
            e.Graphics.DrawString((maxSpeed / 2).ToSpeedString(), new Font("Tahoma", 7.0f), Brushes.White, 1, f2 - 7);
            e.Graphics.DrawString((maxSpeed * 3 / 4).ToSpeedString(), new Font("Tahoma", 7.0f), Brushes.White, 1, f3 - 7);
            e.Graphics.DrawString((maxSpeed / 4).ToSpeedString(), new Font("Tahoma", 7.0f), Brushes.White, 1, f4 - 7);
            e.Graphics.DrawLine(Pens.White, 50, f1, 45, f1);
            e.Graphics.DrawLine(Pens.White, 50, f2, 45, f2);
            e.Graphics.DrawLine(Pens.White, 50, f3, 45, f3);
            e.Graphics.DrawLine(Pens.White, 50, f4, 45, f4);

        }
        #endregion private methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmSpeedTrack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(484, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(250, 150);
            this.Name = "FrmSpeedTrack";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SpeedMeter";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SpeedMeter_Paint);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
