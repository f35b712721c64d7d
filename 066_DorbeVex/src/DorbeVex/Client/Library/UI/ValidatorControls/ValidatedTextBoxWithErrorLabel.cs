/*
 * Pairs a ValidatedTextBox with a red label beneath it that shows the box's simple error text. The
 * control listens to the box's ValidationComplete event: an invalid result shows the label with
 * e.SimpleError, and a valid one hides it. Text, IsValid and GetError forward to the inner box,
 * Enabled sets both this control and the box, and IsPassword is mapped onto the box's
 * PasswordChar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
    public class ValidatedTextBoxWithErrorLabel : UserControl, IValidated
    {
        #region Class Members

        private System.ComponentModel.IContainer components = null;
        private ValidatedTextBox validatedTextBox;
        private System.Windows.Forms.Label lblError;

        #endregion

        #region Initialization and Unloading

        public ValidatedTextBoxWithErrorLabel()
        {
            InitializeComponent();

            lblError.Visible = false;
            // Replaces the designer's placeholder text so the box starts empty.
            TextBox.Text = "";
            IsPassword = false;

            validatedTextBox.ValidationComplete += ValidatedTextBoxValidationComplete;
            lblError.ForeColor = Color.Red;
        }

        #endregion

        #region Properties

        public ValidatedTextBox TextBox
        {
            get { return validatedTextBox; }
        }

        public Label ErrorLabel
        {
            get { return lblError; }
        }

        public override string Text
        {
            get { return validatedTextBox.Text; }
            set { validatedTextBox.Text = value; }
        }

        public bool IsPassword
        {
            // A PasswordChar of char.MinValue ('\0') means the input is not masked.
            get { return TextBox.PasswordChar != char.MinValue; }
            // True masks input with a filled circle (U+25CF); false restores '\0'.
            set { TextBox.PasswordChar = value ? '\x25CF' : char.MinValue; }
        }

        /// <summary>
        /// Hides the base Enabled with new, so a caller holding a plain Control reference bypasses
        /// the explicit update of the inner box.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                validatedTextBox.Enabled = value;
            }
        }

        #endregion

        #region Methods

        public string GetError()
        {
            return validatedTextBox.GetError();
        }

        public bool IsValid
        {
            get { return validatedTextBox.IsValid; }
        }

        public void ShowError()
        {
        }

        public void HideError()
        {
        }
        
        private void ValidatedTextBoxValidationComplete(object sender, ValidationEventArgs e)
        {
            lblError.Visible = !e.IsValid;
            // On a valid result the old message text is kept, but the label stays hidden.
            if (!e.IsValid)
            {
                lblError.Text = e.SimpleError;
            }
        }

        /// <summary>
        /// Hides the label, clears the box and hides the box's own error, for example before the
        /// same form is used again.
        /// </summary>
        public void SetToInitialState()
        {
            lblError.Visible = false;
            this.TextBox.Text = string.Empty;
            this.TextBox.HideError();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblError = new System.Windows.Forms.Label();
            this.validatedTextBox = new DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox();
            this.SuspendLayout();
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(0, 20);
            this.lblError.MaximumSize = new System.Drawing.Size(400, 0);
            this.lblError.MinimumSize = new System.Drawing.Size(200, 0);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(200, 13);
            this.lblError.TabIndex = 1;
            this.lblError.Text = "label1";
            this.lblError.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // validatedTextBox
            // 
            this.validatedTextBox.BackColor = System.Drawing.Color.White;
            this.validatedTextBox.DefaultText = null;
            this.validatedTextBox.InputCondition = null;
            this.validatedTextBox.Location = new System.Drawing.Point(0, 0);
            this.validatedTextBox.Name = "validatedTextBox";
            this.validatedTextBox.PasswordChar = '\0';
            this.validatedTextBox.ShowErrorProvider = false;
            this.validatedTextBox.Size = new System.Drawing.Size(200, 20);
            this.validatedTextBox.TabIndex = 0;
            this.validatedTextBox.Text = "validatedTextBox1";
            this.validatedTextBox.ValidatingCondition = null;
            this.validatedTextBox.ValidatingName = null;
            // 
            // ValidatedTextBoxWithErrorLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.validatedTextBox);
            this.Name = "ValidatedTextBoxWithErrorLabel";
            this.Size = new System.Drawing.Size(400, 42);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
