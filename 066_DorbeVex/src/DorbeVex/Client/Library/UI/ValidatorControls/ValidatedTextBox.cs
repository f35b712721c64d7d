/*
 * Wraps a FilteredTextBox in a ValidatedControl and registers that inner box as the control that
 * validation runs against. Text and PasswordChar read and write the inner box directly. The inner
 * box's EnterPress is re-raised from this control, with the inner box's own sender and arguments.
 * Setting Text also calls ApplyDefaultText once the new value is stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
    [ToolboxBitmap(typeof(ValidatedTextBox))]
	public class ValidatedTextBox : ValidatedControl
	{
		#region Class Members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;
        /// <summary>
        /// Created only in InitializeComponent, so it is null until the constructor has run that
        /// method.
        /// </summary>
        private FilteredTextBox ucFilteredTextBox;

		#endregion

		#region Initialization and Unloading

		/// <summary>
		/// default constructor
		/// </summary>
		public ValidatedTextBox()
		{
			InitializeComponent();
            // Has to come after InitializeComponent, because the inner box is only created there;
            // before that the base would be handed null.
            SetValidatingControl(ucFilteredTextBox);
		}

		#endregion

		#region Properties

        public char PasswordChar
        {
            get
            {
                return ucFilteredTextBox.PasswordChar;
            }
            set
            {
                ucFilteredTextBox.PasswordChar = value;
            }
        }


        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override string Text {
            get { return ucFilteredTextBox.Text; }
            set
            {
                ucFilteredTextBox.Text = value;
                // Runs after the inner box already holds the new value.
                ApplyDefaultText();
            }
        }

        #endregion

        #region EnterPress Event

        public event EventHandler EnterPress;

        protected void OnEnterPress(object sender, EventArgs args)
        {
            // With no subscribers the event is dropped; the sender passed on is the inner box,
            // since this method is wired to that box's EnterPress.
            if (EnterPress != null)
                EnterPress(sender, args);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Parameterless overload that binds the same private inner box again, so callers can redo
        /// the binding without reaching the field.
        /// </summary>
        public void SetValidatingControl()
        {
            base.SetValidatingControl(ucFilteredTextBox);
        }

        #endregion

        #region Component Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        //  - the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucFilteredTextBox = new FilteredTextBox();
            this.SuspendLayout();
            // 
            // ucFilteredTextBox
            // 
            this.ucFilteredTextBox.Condition = null;
            this.ucFilteredTextBox.Dock = DockStyle.None;
            this.ucFilteredTextBox.BorderStyle = BorderStyle.None;
            this.ucFilteredTextBox.Name = "ucFilteredTextBox";
            this.ucFilteredTextBox.Size = new Size(229, 18);
            this.ucFilteredTextBox.Location = new Point(1, 1);
            this.ucFilteredTextBox.TabIndex = 0;
            this.ucFilteredTextBox.EnterPress += this.OnEnterPress;
            // 
            // ValidatedTextBox
            // 
            this.Controls.Add(this.ucFilteredTextBox);
            this.Name = "ValidatedTextBox";
            this.Size = new System.Drawing.Size(232, 20);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
