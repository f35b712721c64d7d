/*
 * Draws a horizontal storage meter: a scale of ticks with MB or GB labels, a red line at the
 * account limit, and a bar split into space used by this item, other used space, added space in
 * green and any overflow past the limit in red. Setting any of the four size properties rebuilds
 * the scale through Calculate, which picks a tick step, fills m_linesNames under a lock and then
 * invalidates; colour properties only invalidate. OnPaint reads the same label list under that
 * lock and converts every size to pixels with one factor derived from the last label. When no
 * labels exist yet, OnPaint builds them and leaves the drawing to the repaint that Calculate
 * requests.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.UI.Controls
{
  public sealed class UltraProgress : Control
  {
    /// <summary>
    /// Value in MB of the last scale label; OnPaint divides the scale width by it to get pixels per
    /// MB.
    /// </summary>
    private double                   m_linesPositionLimit;
    /// <summary>
    /// Scale labels, one per major tick, rebuilt by Calculate; the collection is also the lock
    /// object shared by Calculate and OnPaint.
    /// </summary>
    private readonly StringCollection m_linesNames         = new StringCollection();
    /// <summary>
    /// Sizes are in bytes, with defaults of 1024 MB account, 1250 MB added and 200 MB used, of
    /// which 150 MB is this item's; the label list stays empty until the first Calculate.
    /// </summary>
    private long                     m_AccountSpace        = (long) 1024*1024*1024;
    private long                     m_AddSpace            = (long) 1250*1024*1024;
    private long                     m_UsedSpace           = (long) 200*1024*1024;
    private long                     m_UsedThisSpace       = (long) 150*1024*1024;
    private Color                    m_GreenColor1         = Color.FromArgb(255,0,149,74);
    private Color                    m_GreenColor2         = Color.FromArgb(255,89,204,13);
    private Color                    m_RedColor1           = Color.FromArgb(255,192,29,1);
    private Color                    m_RedColor2           = Color.FromArgb(255,240,71,4);
    private Color                    m_UsedOtherColor1     = Color.FromArgb(255,102,102,102);
    private Color                    m_UsedOtherColor2     = Color.FromArgb(255,145,145,145);
    private Color                    m_UsedThisColor1      = Color.FromArgb(255,52,52,52);
    private Color                    m_UsedThisColor2      = Color.FromArgb(255,82,82,82);
    private Color                    m_linessColor         = Color.DarkGray;
    private Color                    m_linelColor          = Color.Red;
    private Color                    m_linesShadowColor    = Color.LightGray;
    //********************************************************************************************
    public UltraProgress()
    {
      // SupportsTransparentBackColor must be on before the fully transparent BackColor below is
      // assigned, since WinForms rejects a transparent BackColor otherwise.
      SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw
        |ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint
        |ControlStyles.DoubleBuffer, true);
      BackColor = Color.FromArgb(0,0,0,0);
    }
    //********************************************************************************************
    public long UsedSpace
    {
      get { return m_UsedSpace; }
      set
      {
        // An equal value returns early, so rescaling and repainting happen only on a real change.
        if(m_UsedSpace==value) return;
        m_UsedSpace = value;
        Calculate();
      }
    }
    //********************************************************************************************
    public long UsedThisSpace
    {
      get { return m_UsedThisSpace; }
      set
      {
        if(m_UsedThisSpace==value) return;
        m_UsedThisSpace = value;
        Calculate();
      }
    }
    //********************************************************************************************
    public long UsedOtherSpace
    {
      // Derived rather than stored, so the bar treats UsedSpace as the total of this and other
      // space; with the defaults, 200 MB - 150 MB = 50 MB.
      get { return m_UsedSpace-m_UsedThisSpace; }
    }
    //********************************************************************************************
    public long AccountSpace
    {
      get { return m_AccountSpace; }
      set
      {
        if(m_AccountSpace==value) return;
        m_AccountSpace = value;
        Calculate();
      }
    }
    //********************************************************************************************
    public long AddSpace
    {
      get { return m_AddSpace; }
      set
      {
        if(m_AddSpace==value) return;
        m_AddSpace = value;
        Calculate();
      }
    }
    //********************************************************************************************
    public Color UsedThisColor1
    {
      get { return m_UsedThisColor1; }
      // Colour setters store and repaint without comparing, and never touch the scale.
      set { m_UsedThisColor1 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color UsedThisColor2
    {
      get { return m_UsedThisColor2; }
      set { m_UsedThisColor2 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color UsedOtherColor1
    {
      get { return m_UsedOtherColor1; }
      set { m_UsedOtherColor1 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color UsedOtherColor2
    {
      get { return m_UsedOtherColor2; }
      set { m_UsedOtherColor2 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color GreenColor1
    {
      get { return m_GreenColor1; }
      set { m_GreenColor1 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color GreenColor2
    {
      get { return m_GreenColor2; }
      set { m_GreenColor2 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color RedColor1
    {
      get { return m_RedColor1; }
      set { m_RedColor1 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color RedColor2
    {
      get { return m_RedColor2; }
      set { m_RedColor2 = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color LinesColor
    {
      get { return m_linessColor; }
      set { m_linessColor = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color LinesShadowColor
    {
      get { return m_linesShadowColor; }
      set { m_linesShadowColor = value; Invalidate(); }
    }
    //********************************************************************************************
    public Color LimitLineColor
    {
      get { return m_linelColor; }
      set { m_linelColor = value; Invalidate(); }
    }
    //********************************************************************************************
    protected override void OnPaint(PaintEventArgs e)
    {
      int linesCount;
      lock(m_linesNames)
      {
        linesCount = m_linesNames.Count;
      }
      // First paint after construction: build the scale, whose Invalidate triggers another paint
      // that finds the labels.
      if(linesCount==0)
      {
        Calculate();
        return;
      }
      lock(m_linesNames)
      {
        Graphics gr = e.Graphics;
        int lineCount = m_linesNames.Count;
        int lineStart = 4;
        Font font = new Font(Resources.MSStandartFont,7.5f,GraphicsUnit.Point);
        // Leaves room for half of the last label's width, so that label, centred on the last tick,
        // stays inside the control.
        Single lastlinePosition = Size.Width-(int)gr.MeasureString(m_linesNames[lineCount-1],font).Width/2-2;
        // With n labels the scale has n-1 gaps between major ticks.
        Single linesStep = (lastlinePosition-lineStart)/(lineCount-1);
        // Sizes are converted from bytes to MB (1048576 = 1024*1024) to match
        // m_linesPositionLimit.
        double usedSpace = UsedSpace/1048576.0;
        double usedThisSpace = UsedThisSpace/1048576.0;
        double usedOtherSpace = UsedOtherSpace/1048576.0;
        double accountSpace = AccountSpace/1048576.0;
        double addSpace = AddSpace/1048576.0;
        // Pixels per MB. The last tick stands for m_linesPositionLimit MB, so a size equal to it
        // lands exactly on lastlinePosition.
        double positionFactor = (lastlinePosition-lineStart)/m_linesPositionLimit;
        // Pixel where used plus added space ends; fourPercentLimit below is the pixel of the
        // account size, where the red limit line is drawn.
        int maxPosition = ((int)((usedSpace+addSpace)*positionFactor))+(int)lineStart;
        int fourPercentLimit = (int)((positionFactor*accountSpace)+lineStart);
        if(BackgroundImage!=null)
        {
          using(Brush brush = new TextureBrush(BackgroundImage))
          {
            gr.FillRectangle(brush,0,0,Width,Height);
          }
        }
        else
        {
          using(Brush brush = new SolidBrush(BackColor))
          {
            gr.FillRectangle(brush,0,0,Width,Height);
          }
        }
        gr.DrawLine(new Pen(LimitLineColor),
          new Point(fourPercentLimit,2),new Point(fourPercentLimit,33));
        Pen pen = new Pen(LinesColor),
            penShadow = new Pen(LinesShadowColor);
        for(int i = 0;i<lineCount;i++)
        {
          // Major tick with a one-pixel shadow to its left; every label except the first is
          // centred under its tick at y 15.
          int linePosition = (int)(lineStart+i*linesStep);
          gr.DrawLine(penShadow,
            new Point(linePosition-1,0),new Point(linePosition-1,14));
          gr.DrawLine(pen,
            new Point(linePosition,0),new Point(linePosition,15));
          if(i!=0)
          {
            float stringOffset = gr.MeasureString(m_linesNames[i],font).Width;
            linePosition-=(int)(stringOffset/2);
            using(Brush brush = new SolidBrush(ForeColor))
            {
              gr.DrawString(m_linesNames[i],font,brush,linePosition,15);
            }
          }
          // Short minor tick halfway to the next major tick, drawn after the last major tick too.
          linePosition = (int)(lineStart+(i+0.5f)*linesStep);
          gr.DrawLine(penShadow,
            new Point(linePosition-1,0),new Point(linePosition-1,7));
          gr.DrawLine(pen,
            new Point(linePosition,0),new Point(linePosition,8));
        }

        //Draw bar
        gr.DrawLine(Pens.White,
          new Point((int)lineStart,4),new Point(maxPosition,4));
        
        // position tracks the right edge of what the bar has drawn so far, so each segment starts
        // one pixel after the previous one.
        int position = (int)lineStart-1;

        // Segments are drawn in order: this item's space, other used space, added space, then
        // overflow; an empty segment is skipped and leaves position unchanged.
        if(UsedThisSpace!=0)
        {
          using(LinearGradientBrush brush = new LinearGradientBrush(
            new Point((int)lineStart-1,5),
            new Point(lineStart+(int)(usedThisSpace*positionFactor),13),
            UsedThisColor1,UsedThisColor2))
          {
            gr.FillRectangle(brush,lineStart,5,
              (int)(usedThisSpace*positionFactor),8);
            position+=(int)(usedThisSpace*positionFactor);
          }
        }
        if(UsedOtherSpace!=0)
        {
          using(LinearGradientBrush brush = new LinearGradientBrush(
            new Point(position,5),
            new Point(position+1+(int)(usedOtherSpace*positionFactor),13),
            UsedOtherColor1,UsedOtherColor2))
          {
            gr.FillRectangle(brush,
              position+1,5,
              (int)(usedOtherSpace*positionFactor),8);
            position+=(int)(usedOtherSpace*positionFactor);
          }
        }
        if(AddSpace!=0)
        {
          int addLocation;
          //The added part stops at the account limit if the total goes beyond it
          if(m_UsedSpace+m_AddSpace>m_AccountSpace)
            addLocation = fourPercentLimit-position;
          else
            addLocation = maxPosition-position;
          using(LinearGradientBrush brush = new LinearGradientBrush(
            new Point((int)position,5),
            new Point((int)(position+1+addLocation),13),
            GreenColor1,GreenColor2))
          {
            gr.FillRectangle(brush,
              position+1,5,
              addLocation,8);
          }
        }
        // Overflow: with the defaults, 200 + 1250 = 1450 MB exceeds 1024 MB, so red fills from the
        // limit line to maxPosition, after green has stopped at the limit.
        if(m_UsedSpace+m_AddSpace>m_AccountSpace)
        {
          using(LinearGradientBrush brush = new LinearGradientBrush(
            new Point(fourPercentLimit-1,5),
            new Point(maxPosition+1,13),RedColor1,RedColor2))
          {
            gr.FillRectangle(brush,
              fourPercentLimit,5,
              maxPosition-fourPercentLimit+1,8);
          }
        }

        // The label font is created on each paint and disposed here.
        font.Dispose();
      }
    }
    //********************************************************************************************
    private void Calculate()
    {
      lock(m_linesNames)
      {
        // The scale must cover the larger of used-plus-added space and the account size; with the
        // defaults, max(1450, 1024) = 1450 MB, which is at least 1024 and so selects the GB scale.
        double usedSpace = UsedSpace/1048576.0;
        double accountSpace = AccountSpace/1048576.0;
        double addSpace = AddSpace/1048576.0;

        double maxValue = Math.Max(usedSpace+addSpace,accountSpace);
        if(maxValue<1024)
          CalculateForMb(maxValue);
        else
          CalculateForGb(maxValue);
      }
      Invalidate();
    }
    //********************************************************************************************
    private void CalculateForMb(double maxSpace)
    {
      //First let's calculate the axis Step
      //It will be acceptable if it will be between 0.4 and 0.5 of the actual value (0.5-0.6 of maximum)
      double valuePower = Math.Log(maxSpace,10);
      // The step starts at one tenth of the power of ten above the value and is divided further
      // for small ratios. Example: 300 MB gives log10 ≈ 2.48, rounded to 2, so axisMax is 1000 and
      // the step 100; 300/100 = 3 falls in the <5 branch, so the step becomes 50.
      double powerRound = Math.Round(valuePower)+1;
      double axisMax = Math.Pow(10,powerRound);
      double axisStep = axisMax/10;
      //Now update the step value
      double devidend = maxSpace/axisStep;
      if(devidend<1)
        axisStep /= 10;
      else if(devidend<2)
        axisStep /= 5;
      else if(devidend<3)
        axisStep /= 4;
      else if(devidend<5)
        axisStep /= 2;

      //Second, lets calculate all the additional names
      m_linesNames.Clear();
      double nowAxis = 0;
      // Labels run from 0 while below maxSpace plus one step, so the last label is at or above
      // maxSpace; for 300 MB they are 0, 50, … 300.
      while(nowAxis<maxSpace+axisStep)
      {
        m_linesNames.Add(((int)nowAxis).ToString()+Resources.Delimitor+Resources.size_Mb);
        nowAxis+=axisStep;
      }
      // The loop exits one step past the last label, hence the subtraction; for 300 MB the limit
      // is 350 - 50 = 300.
      m_linesPositionLimit = nowAxis-axisStep;
    }
    //********************************************************************************************
    private void CalculateForGb(double maxSpace)
    {
      //all values now - in gb
      maxSpace/=1024;
      //First let's calculate the axis Step
      //It will be acceptable if it will be between 0.4 and 0.5 of the actual value (0.5-0.6 of maximum)
      double valuePower = Math.Log(maxSpace,10);
      // Same start as CalculateForMb, but in GB with coarser divisors. With the defaults, 1450 MB
      // is about 1.416 GB, and log10 ≈ 0.15 rounds to 0, so axisMax is 10 and the step 1; 1.416 is
      // below 2, so the step becomes 0.25.
      double powerRound = Math.Round(valuePower)+1;
      double axisMax = Math.Pow(10,powerRound);
      double axisStep = axisMax/10;
      //Now update the step value
      double devidend = maxSpace/axisStep;
      if(devidend<1)
        axisStep /= 8;
      else if(devidend<2)
        axisStep /= 4;
      else if(devidend<5)
        axisStep /= 2;
      // A step of 0.4 GB or more is recomputed with the finer divisors of the MB scale. Example: 4
      // GB gives axisMax 100 and step 10, a ratio of 0.4, so 10/8 = 1.25; that is at least 0.4, so
      // the step becomes 10/10 = 1.
      if(axisStep >= 0.4)
      {
        axisStep = axisMax/10;
        devidend = maxSpace/axisStep;
        if(devidend<1)
          axisStep /= 10;
        else if(devidend<2)
          axisStep /= 5;
        else if(devidend<3)
          axisStep /= 4;
        else if(devidend<5)
          axisStep /= 2;
      }

      //Second, lets calculate all the additional names
      m_linesNames.Clear();
      double nowAxis = 0;
      while(nowAxis<maxSpace+axisStep)
      {
        // Labels under 1 GB are written as whole MB, the rest in GB rounded to two places. With
        // the defaults this gives 0, 256, 512 and 768 MB, then 1, 1.25 and 1.5 GB.
        if(nowAxis<1)
          m_linesNames.Add(((int)(nowAxis*1024)).ToString()+Resources.Delimitor+Resources.size_Mb);
        else
          m_linesNames.Add(Math.Round(nowAxis,2)+Resources.Delimitor+Resources.size_Gb);

        nowAxis+=axisStep;
      }
      // Converted back to MB because OnPaint measures sizes in MB; with the defaults, 1.5 * 1024 =
      // 1536.
      m_linesPositionLimit = (nowAxis-axisStep)*1024;
    }
    //********************************************************************************************
    protected override void OnResize(System.EventArgs e)
    {
      // Tick positions derive from Width, so the whole control is repainted.
      base.OnResize(e);
      Invalidate();
    }
    //********************************************************************************************
  }
}
