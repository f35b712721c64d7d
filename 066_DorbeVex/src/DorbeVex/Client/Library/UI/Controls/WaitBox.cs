/*
 * Shows a busy overlay centred over a parent control and disables a given set of controls until
 * the overlay is disposed. ShowBox moves creation onto the parent's UI thread. The constructor
 * then positions the box, adds it in front of the parent's children, disables the controls, sets
 * the text and loads the animation. Dispose reverses this by removing the box from the parent and
 * re-enabling the controls. ShowBoxWithCancel builds on ShowBox, adding a Cancel button and, when
 * there is no parent, a small window whose lifetime is tied to the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.Tools;

namespace DorbeVex.Client.Library.UI.Controls
{
    public class WaitBox : Control
    {
        private readonly Control[] disabledControls;
        private PictureBox pbWait;
        private Label waitTextLabel;
        private Control containerControl;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel2;
        private Panel panel3;

        /// <summary>
        /// Private constructors leave ShowBox and ShowBoxWithCancel as the only ways to create a
        /// box.
        /// </summary>
        private WaitBox()
        {
        }
        private WaitBox(string text, Control parentControl, Control[] controlsToDisable)
        {
            InitializeComponent();
            BackgroundImage = ImageResource.WaitBoxBackground;
            // Must run before EnableControls and SetText, which rely on the containerControl set
            // here; disabledControls likewise has to be assigned before EnableControls.
            FillParentControl(parentControl);
            disabledControls = controlsToDisable;
            EnableControls(false);
            SetText(text);
            parentControl.SafeInvoke(ShowWaitImage);
        }

        public static WaitBox ShowBox(string message, Control parentControl, params Control[] controlsToDisable)
        {
            if(controlsToDisable==null)
                throw new ArgumentNullException("controlsToDisable");
            if(parentControl==null)
                throw new ArgumentNullException("parentControl");
            // When called off the parent's UI thread, ShowBox calls itself through Invoke on that
            // thread and returns the box created there.
            if(parentControl.InvokeRequired)
            {
                ShowBoxDelegate d = ShowBox;
                return (WaitBox)parentControl.Invoke(d,new object[]{message,parentControl,controlsToDisable});
            }
            else
            {
                return new WaitBox(message,parentControl,controlsToDisable);
            }
        }
        /// <summary>
        /// The box for pending calls: without a parent it stands in a small window of its own;
        /// Cancel aborts web service calls. Disposing the box closes that window.
        /// </summary>
        public static WaitBox ShowBoxWithCancel(string message, Control parentControl, bool isWebServices, params IAsyncResult[] asyncCalls)
        {
            Form window = null;
            if (parentControl == null)
            {
                window = new Form { FormBorderStyle = FormBorderStyle.FixedToolWindow, ControlBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen, Size = new Size(320, 140) };
                parentControl = window;
            }
            // No controls are passed, so params yields an empty array and nothing is disabled.
            WaitBox box = ShowBox(message, parentControl);
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
            cancel.Click += (s, e) =>
            {
                // Only calls that are WebClientAsyncResult instances are aborted; any other
                // IAsyncResult becomes null in the as-cast and is skipped.
                if (isWebServices)
                    foreach (IAsyncResult call in asyncCalls)
                        (call as System.Web.Services.Protocols.WebClientAsyncResult)?.Abort();
            };
            parentControl.Controls.Add(cancel);
            // Disposing the box also disposes the Cancel button, which was added to the parent
            // rather than to the box.
            box.Disposed += (s, e) => cancel.Dispose();
            if (window != null)
            {
                box.Disposed += (s, e) => window.Dispose();
                window.Show();
            }
            return box;
        }
        private void EnableControls(bool enabled)
        {
            containerControl.SafeInvoke(()=>
            {
                foreach(Control c in disabledControls)
                {
                    c.Enabled = enabled;
                }
            });
        }
        private void ShowWaitImage()
        {
            pbWait.Image = ImageResource.WaitAjaxSmall;
            pbWait.Refresh();
        }
        private void SetText(string txt)
        {
            if(containerControl==null) return;
            if(InvokeRequired)
            {
                SetTextDelegate d = SetWaitText;
                Invoke(d,new object[]{txt});
            }
            else
            {
                SetWaitText(txt);
            }
        }
        private void SetWaitText(string txt)
        {
            waitTextLabel.Text = txt;
            waitTextLabel.Refresh();
        }
        private void FillParentControl(Control parentControl)
        {
            const int Margin = 40;
            // The box shrinks to the parent's size minus a 40-pixel margin, but only in a
            // dimension where the parent is smaller.
            if(parentControl.Height<Height)
            {
                Height = parentControl.Height-Margin;
            }
            if(parentControl.Width<Width)
            {
                Width = parentControl.Width-Margin;
            }
            int posY = parentControl.DisplayRectangle.Height;
            int posX = parentControl.DisplayRectangle.Width;
            int z = posY-Height;
            int b = posX-Width;
            // Centring within the display rectangle: a 400x300 parent and a 200x100 box give the
            // location (100, 100).
            posY = z/2;
            posX = b/2;
            Anchor = AnchorStyles.None;
            Location = new Point(posX,posY);
            containerControl = parentControl;
            containerControl.SafeInvoke(()=>
            {
                containerControl.Controls.Add(this);
            });
            containerControl.SafeInvoke(()=>
            {
                // Child index 0 is the front of the z-order, so the box covers its siblings.
                containerControl.Controls.SetChildIndex(this,0);
            });
        }
        protected override void Dispose(bool disposing)
        {
            if(containerControl==null) return;
            if(disposing&&containerControl!=null)
            {
                try
                {
                    containerControl.SafeInvoke(()=>
                    {
                        containerControl.SuspendLayout();
                        containerControl.Controls.Remove(this);
                        containerControl.ResumeLayout();
                    });
                }
                catch(Exception er)
                {
                    SysLog.Error(er);
                }
                finally
                {
                    // The controls are re-enabled in finally, so a failure while removing the box
                    // is logged and still leaves them usable.
                    EnableControls(true);
                }
            }
            this.SafeInvoke(()=>
            {
                base.Dispose(disposing);
            });
        }
        /// <summary>
        /// The table puts the animation panel in column 1 and the white text panel in column 3;
        /// sizes and positions come from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitBox));
            this.pbWait = new System.Windows.Forms.PictureBox();
            this.waitTextLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pbWait)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbWait
            // 
            resources.ApplyResources(this.pbWait, "pbWait");
            this.pbWait.Name = "pbWait";
            this.pbWait.TabStop = false;
            // 
            // waitTextLabel
            // 
            resources.ApplyResources(this.waitTextLabel, "waitTextLabel");
            this.waitTextLabel.BackColor = System.Drawing.Color.Transparent;
            this.waitTextLabel.ForeColor = System.Drawing.Color.Black;
            this.waitTextLabel.Name = "waitTextLabel";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 3, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pbWait);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.waitTextLabel);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // WaitBox
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(160)))), ((int)(((byte)(160)))));
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "WaitBox";
            ((System.ComponentModel.ISupportInitialize)(this.pbWait)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #region Nested type: ShowBoxDelegate
        /// <summary>
        /// Typed delegates let ShowBox and SetText pass methods to Control.Invoke.
        /// </summary>
        private delegate WaitBox ShowBoxDelegate(string message, Control parentControl, Control[] controlsToDisable);
        #endregion
        #region Nested type: SetTextDelegate
        private delegate void SetTextDelegate(string txt);
        #endregion
    }
}
