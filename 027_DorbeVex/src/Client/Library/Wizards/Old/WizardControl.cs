/*
 * Shows one wizard step at a time in a content panel above a bottom bar with Back, Next and Cancel
 * buttons. Button clicks become the ClickBack, ClickNext and Canceled events, so the code that
 * owns the wizard decides what each click means and calls SetStep to show the chosen step. Command
 * keys are reported to OnProcessCmdKey subscribers before normal key handling. Finish is raised
 * through the protected OnFinish.
 */
namespace DorbeVex.Client.Library.UI.OldWizards
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DorbeVex.Common;

    public class WizardControl : UserControl
    {
        public WizardControl()
        {
            this.InitializeComponent();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Panel ContainerPanel {
            get
            {
                // SetStep and SetNextFocus both read this property, so a subclass override changes
                // where steps are placed and where focus falls back to.
                return this.panelContent;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Button CancelButton {
            get
            {
                return this.buttonCancel;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual Button NextButton {
            get
            {
                return this.buttonNext;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Button BackButton {
            get
            {
                return this.buttonBack;
            }
        }

        public event EventHandler ClickBack;
        public event EventHandler ClickNext;
        public event EventHandler Canceled;

        public event FinishWizardEventHandler Finish;

        public event ProcessCmdKeyEventHandler OnProcessCmdKey;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual void SetStep(BaseWizardStep wizardStep)
        {
            // Clearing first keeps only one step in the panel. If adding throws ArgumentException,
            // the error is logged instead of thrown and the panel stays empty.
            this.ContainerPanel.Controls.Clear();
            try {
                this.ContainerPanel.Controls.Add(wizardStep);
                wizardStep.Dock = DockStyle.Fill;
            }
            catch (ArgumentException exc) {
                SysLog.Error(exc, string.Format("GoToStep({0})", wizardStep));
            }
        }

        public void SetNextFocus()
        {
            // Next gets focus only when it can be used; otherwise focus goes to the content panel,
            // so a hidden or disabled button is never focused.
            if (this.NextButton.Enabled && this.NextButton.Visible) {
                this.NextButton.Focus();
            }
            else {
                this.ContainerPanel.Focus();
            }
        }

        #region event handlers

        protected virtual void OnClickNext()
        {
            if (this.ClickNext != null) {
                this.ClickNext(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method is internal rather than protected, so other code in this assembly can raise
        /// ClickBack without a button click.
        /// </summary>
        internal virtual void OnClickBack()
        {
            if (this.ClickBack != null) {
                this.ClickBack(this, EventArgs.Empty);
            }
        }

        protected virtual void OnFinish(FinishResult result)
        {
            if (this.Finish != null) {
                this.Finish(this, new FinishWizardEventArgs(result));
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.OnProcessCmdKey != null) {
                // Subscribers only observe the key. The base result is always returned, so they
                // cannot mark the key as handled.
                this.OnProcessCmdKey(this, new ProcessCmdKeyEventArgs(msg, keyData));
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.OnClickNext();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            this.OnClickBack();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.OnCancel();
        }

        protected virtual void OnCancel()
        {
            if (this.Canceled != null) {
                this.Canceled(this, EventArgs.Empty);
            }
        }

        #endregion


        #region Designer Code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardControl));
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.panelContent = new System.Windows.Forms.Panel();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonBack);
            this.panelBottom.Controls.Add(this.buttonNext);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // panelContent
            // 
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.Name = "panelContent";
            // 
            // WizardControl
            // 
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelBottom);
            this.Name = "WizardControl";
            resources.ApplyResources(this, "$this");
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Button buttonNext;
        private Button buttonBack;
        private Button buttonCancel;
        private Panel panelBottom;
        private Panel panelContent;
        private IContainer components;
        #endregion
        /// <summary>
        /// Holds a snapshot of one command key for OnProcessCmdKey subscribers. Message is a
        /// struct, so the constructor stores a copy of it.
        /// </summary>
        public class ProcessCmdKeyEventArgs : EventArgs
        {
            private readonly bool _alt;
            private readonly Keys _keyData;
            private readonly Message _msg;

            public ProcessCmdKeyEventArgs(Message msg, Keys keyData)
            {
                this._msg = msg;
                this._keyData = keyData;
                // Alt is true only when the 0x20000000 bit of LParam is set. The cast to long lets
                // the mask apply to the pointer-sized LParam.
                this._alt = ((long)msg.LParam & 0x20000000L) == 0x20000000L;
            }

            public Message Msg {
                get
                {
                    return this._msg;
                }
            }

            public Keys KeyData {
                get
                {
                    return this._keyData;
                }
            }

            public bool Alt {
                get
                {
                    return this._alt;
                }
            }
        }
        /// <summary>
        /// This is the signature for OnProcessCmdKey subscribers, who receive the sending
        /// WizardControl and the key snapshot.
        /// </summary>
        public delegate void ProcessCmdKeyEventHandler(object sender, ProcessCmdKeyEventArgs args);
    }
}
