/*
 * Hosts one wizard step at a time inside a header-and-buttons frame, filling the title and
 * description from the step's Title and Details before handing it to the base container. The
 * constructor builds the controls, then applies runtime styling (double buffering, header colors,
 * an optional logo, a background image) unless it is running in the designer. The Cancel, Back and
 * Next buttons forward to the base container's OnFinish, OnClickBack and OnClickNext. The color
 * properties and the constructor share the two color fields and push them to the labels through
 * ApplyLabelTextColors.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DorbeVex.Common;
using DorbeVex.Client.Library.UI.Controls;
using ApplicationSettings = VALSAFEN.Client.Core.Settings.ApplicationSettings;
using DorbeVex.Client.Library.Tools;
using Resources = DorbeVex.Client.Library.Properties.Resources;

namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
    /// <summary>
    /// Backup wizard step user control, encapsulates a wizard panel containing a wizard step presented to the user
    /// </summary>
    public class VALSAFENWizardContainer : BaseWizardContainer
    {
        /// <summary>
        /// Applied to lblDescription, not to a separate left panel; in design mode it stays
        /// Color.Empty because the constructor returns before setting it.
        /// </summary>
        private Color _leftPanelTextColor;
        private Color _titleTextColor;
        private System.ComponentModel.IContainer components;
        protected Panel pnlContainer;
        protected Panel pnlMain;
        private Label lblDescription;
        private PictureBox picHeader;
        private Panel pnlButtons;
        private ColorButton btnNext;
        private SeparatorLine separatorLine;
        private Panel pnlOuter;
        private ColorButton btnBack;
        private ColorButton btnCancel;
        protected Label lblTitle;

        public VALSAFENWizardContainer()
        {
            // Must run first, since every step below dereferences the controls it creates.
            this.InitializeComponent();

            // If we are in designer mode - we do not want to run the code below - it just throws exceptions ...
            if (DorbeVex.Common.DesignerDetector.IsComponentInDesignMode(this) == true) return;

            // ResizeRedraw repaints the whole control on resize, and double buffering avoids
            // flicker when the background image is redrawn.
            this.SetStyle(
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer
                , true
            );

            // Setup wizard step controls
            this.NextButton.Text = Resources.Wizard_NextButton_Text;
            // These runtime settings replace the DarkBlue and White colors set in
            // InitializeComponent, but only once ApplyLabelTextColors runs.
            _titleTextColor = ApplicationSettings.TextColor_OnlineBackupWizard_Header;
            _leftPanelTextColor = ApplicationSettings.TextColor_OnlineBackupWizard_LeftPanel;
            // Application's logo
            if (BuildSettings.ShowLogoInWizardHeader == true)
            {
                picHeader.Image = VALSAFEN.Client.Core.Global.RebrandingHolder.Logo().ToImage();
            }
            // The same build flag hides or shows both header labels together.
            lblTitle.Visible = BuildSettings.ShowTextInWizardHeader;
            lblDescription.Visible = BuildSettings.ShowTextInWizardHeader;
            ApplyLabelTextColors();
            // Background image 
            this.pnlMain.BackgroundImage = ImageResource.WizardBackground;


        }
        public override Color TitleTextColor
        {
            get
            {
                return _titleTextColor;
            }
            set
            {
                _titleTextColor = value;
                // Reapplies both label colors at once, so a change shows immediately without
                // waiting for the next step.
                ApplyLabelTextColors();
            }
        }
        public override Color LeftPanelTextColor
        {
            get
            {
                return _leftPanelTextColor;
            }
            set
            {
                _leftPanelTextColor = value;
                ApplyLabelTextColors();
            }
        }
        public override Panel ContainerPanel
        {
            get { return pnlContainer; }
        }
        public override Button CancelButton
        {
            get { return btnCancel; }
        }
        public override Button BackButton
        {
            get { return btnBack; }
        }
        public override Button NextButton
        {
            get { return btnNext; }
        }
        /// <summary>
        /// Sets the title text header for the wizard
        /// </summary>
        public override string TitleText
        {
            set { lblTitle.Text = value; }
        }
        /// <summary>
        /// Gets or sets the description text of the wizard step
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return lblDescription.Text;
            }
            set
            {
                lblDescription.Text = value;
            }
        }

        //! Methods
        public override void SetStep(BaseWizardStep wizardStep)
        {
            // Casting through object lets the compiler accept the conversion; a step that does not
            // implement ISOSWizardStep throws InvalidCastException here, before the base call.
            ISOSWizardStep step = (ISOSWizardStep)(object)wizardStep;
            // Show step title and description
            this.lblTitle.Text = step.Title;
            this.lblDescription.Text = step.Details;

            // The base class method must be called AFTER the title and description is set
            // The base method notifies the step that it is being shown from the container's point of view
            // Make sure that when the step clones itself it also initializes the title and description
            base.SetStep(wizardStep);
        }

        public override void EnableFinish(Boolean enable)
        {
            // Enables or disables the Next button whether its text currently reads Next or Finish.
            this.btnNext.Enabled = enable;
        }
        public override void SetFinishText(Boolean isFinish)
        {
            // Only the caption changes; clicks still go to OnClickNextClicked, so the base
            // container's OnClickNext decides what finishing means.
            this.btnNext.Text =
                isFinish ? Resources.Wizard_FinishButton_Text :
                Resources.Wizard_NextButton_Text;
        }
        /// <summary>
        /// The single place where both color fields reach the labels, used by the constructor and
        /// both color setters.
        /// </summary>
        private void ApplyLabelTextColors()
        {
            this.lblTitle.ForeColor = _titleTextColor;
            this.lblDescription.ForeColor = _leftPanelTextColor;
        }

        //! Event Handlers
        private void OnClickFinish(object sender, EventArgs e)
        {
            // Notify the wizard window that the user has cancelled.
            this.OnFinish(FinishResult.Skip);
        }
        /// <summary>
        /// Wired to the Next button, which also serves as the Finish button once
        /// SetFinishText(true) has been called.
        /// </summary>
        private void OnClickNextClicked(object sender, EventArgs e)
        {
            this.OnClickNext();
        }

        //! Designer
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VALSAFENWizardContainer));
            this.pnlButtons = new Panel();
            this.btnCancel = new ColorButton();
            this.btnBack = new ColorButton();
            this.btnNext = new ColorButton();
            this.separatorLine = new SeparatorLine();
            this.pnlMain = new Panel();
            this.pnlContainer = new Panel();
            this.lblTitle = new Label();
            this.lblDescription = new Label();
            this.picHeader = new PictureBox();
            this.pnlOuter = new Panel();
            this.pnlButtons.SuspendLayout();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHeader)).BeginInit();
            this.pnlOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnBack);
            this.pnlButtons.Controls.Add(this.btnNext);
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.ForeColor = SystemColors.ControlText;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new EventHandler(this.OnClickFinish);
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.ForeColor = SystemColors.ControlText;
            this.btnBack.Name = "btnBack";
            this.btnBack.Click += new EventHandler((sender, e) => this.OnClickBack());
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.ForeColor = SystemColors.ControlText;
            this.btnNext.Name = "btnNext";
            this.btnNext.Click += new EventHandler(this.OnClickNextClicked);
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.Orientation = Orientation.Horizontal;
            this.separatorLine.TabStop = false;
            // 
            // pnlMain
            // 
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Controls.Add(this.pnlContainer);
            this.pnlMain.Controls.Add(this.lblTitle);
            this.pnlMain.Controls.Add(this.lblDescription);
            this.pnlMain.Controls.Add(this.picHeader);
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = Color.Transparent;
            resources.ApplyResources(this.pnlContainer, "pnlContainer");
            this.pnlContainer.Name = "pnlContainer";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.BackColor = Color.Transparent;
            this.lblTitle.ForeColor = Color.DarkBlue;
            this.lblTitle.Name = "lblTitle";
            // 
            // lblDescription
            // 
            this.lblDescription.BackColor = Color.Transparent;
            this.lblDescription.ForeColor = Color.White;
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // picHeader
            // 
            this.picHeader.BackColor = Color.Transparent;
            resources.ApplyResources(this.picHeader, "picHeader");
            this.picHeader.Name = "picHeader";
            this.picHeader.TabStop = false;
            // 
            // pnlOuter
            // 
            this.pnlOuter.Controls.Add(this.pnlButtons);
            this.pnlOuter.Controls.Add(this.separatorLine);
            this.pnlOuter.Controls.Add(this.pnlMain);
            resources.ApplyResources(this.pnlOuter, "pnlOuter");
            this.pnlOuter.Name = "pnlOuter";
            // 
            // VALSAFENWizardContainer
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlOuter);
            this.Name = "VALSAFENWizardContainer";
            this.pnlButtons.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picHeader)).EndInit();
            this.pnlOuter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Always called, so the base container and the child controls are released even when
            // components is null.
            base.Dispose(disposing);
        }

    }
}
