/*
 * Adapts the base wizard home page for a generic build. The constructor applies the banner image,
 * link color and footer background from build settings, and it shows the advanced panel and the
 * log out link. On Load, the footer shows the remote footer image from the client messaging object
 * if one is available, and otherwise keeps the default promo label, caption and logo. Clicking
 * that image opens its link only when messaging is enabled and the link is an absolute http or
 * https address. Hovering the log out link swaps the promo text, and SetDefaultPromoText restores
 * it.
 */
using VALSAFEN.Build.Generic;
using DorbeVex.Client.Library.Core.ClientMessaging;
using DorbeVex.Client.Library.Desktop;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Common;
using System;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.Tools;

namespace VALSAFEN.Build.Generic.UI
{
    public class FrmWizardHomePageGeneric : DorbeVex.Client.Library.UI.FrmWizardHomePage
    {
        #region Variables
        
        /// <summary>
        /// Must be non-null: UpdateFooter and the footer click handler read it without checking.
        /// </summary>
        GenericClientMessaging _clientMessaging;
        
        /// <summary>
        /// When this is non-empty, SetDefaultPromoText shows it instead of the formatted welcome
        /// text.
        /// </summary>
        private string _promoText = string.Empty;
        
        #endregion

        #region Constructor

        public FrmWizardHomePageGeneric(GenericClientMessaging clientMessaging)
        {
            // This must run first, because the lines after it use controls that
            // InitializeComponent creates.
            InitializeComponent();


            base.SetActiveTab();
            // An unqualified pbImage is the derived 725x61 panel, which InitializeComponent nests
            // inside base.pbImage, so the banner is drawn on that inner panel.
            pbImage.BackgroundImage = ApplicationSettings.HomePageBannerImage();

            // Setup remote messaging settings
            _clientMessaging = clientMessaging;

            // Make advanced panel visible
            pnlAdvancedTb.Visible = true;
            lnkWebPortal.Visible = true;

            // Set link label color from the build settings
            lnkWebPortal.LinkColor = ColorHelper.FromHex(BuildSettings.HomePageLinkColor);

            // Set button footer background color from the build settings
            pnlPromoImage.BackColor = ColorHelper.FromHex(BuildSettings.HomePageBackgroundColor);

            // Move label to the right a little
            label6.Location = new Point(542, label6.Top);
        } // End of the constructor

        #endregion

        #region Private Methods

        #region UpdateFooter

        /// <summary>
        /// The two footer modes exclude each other. If there is a remote image, pnlPromoImage shows
        /// it and the label, caption and logo are hidden. If there is none, the reverse holds.
        /// </summary>
        private void UpdateFooter()
        {
            /// <summary>
            /// Lets show the default
            /// </summary>
            bool showingDefaultPromoBannerImage = true;
            // For example, if messaging is disabled or FooterImage is null, the default stays true
            // and pnlPromoImage is hidden.
            if (_clientMessaging.Enabled && _clientMessaging.FooterImage != null)
            {
                spnlPromoImage.BackgroundImage = _clientMessaging.FooterImage;
                showingDefaultPromoBannerImage = false;
            }

            /// <summary>
            /// Should we show the default one
            /// </summary>
            lblPromo.Visible = showingDefaultPromoBannerImage;
            lblPromoCaption.Visible = showingDefaultPromoBannerImage;
            picLogo.Visible = showingDefaultPromoBannerImage;

            /// <summary>
            /// Should we show the new banner?
            /// </summary>
            pnlPromoImage.Visible = !showingDefaultPromoBannerImage;


            /// <summary>
            /// Default Cursor
            /// </summary>
            spnlPromoImage.Cursor = _clientMessaging.Enabled && !string.IsNullOrEmpty(_clientMessaging.FooterLink) ? Cursors.Hand : Cursors.Default;
        } // End of the function
        #endregion

        #endregion

        #region Events
        #region lnkWebPortal_LinkClicked

        private void lnkWebPortal_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            base.Logout();
        }
        #endregion

        #region lnkWebPortal_MouseEnter

        private void lnkWebPortal_MouseEnter(object sender, EventArgs e)
        {
            HintControl_MouseEnter(sender, e);
            // MouseLeave restores the promo text through SetDefaultPromoText.
            lblPromo.Text = Resources.WizardsHome_Logout;
        }
        #endregion

        #region lnkWebPortal_MouseLeave
        private void lnkWebPortal_MouseLeave(object sender, EventArgs e)
        {
            SetDefaultPromoText();
        }

        #endregion

        #region SetDefaultPromoText
        protected override void SetDefaultPromoText()
        {
            // The base method runs first, and the line after it then overwrites whatever the base
            // wrote to lblPromo.
            base.SetDefaultPromoText();

            /// <summary>
            /// Overridden value if available.
            /// </summary>
            lblPromo.Text = string.IsNullOrEmpty(_promoText) ? string.Format(Resources.WelcomeTitleSecondRow, ApplicationSettings.ApplicationCaptionBranded) : _promoText;
           
            
        }


        #endregion

        #region FrmWizardHomePage_Load
        private void FrmWizardHomePage_Load(object sender, EventArgs e)
        {
            // If the form is not visible, the footer keeps the layout it was given in the
            // designer.
            if (this.Visible)
            {
                UpdateFooter(); // Update the footer banner with promo feeds.
            }
        }
        #endregion


        #region spnlPromoImage_Click
        private void spnlPromoImage_Click(object sender, EventArgs e)
        {
            if(_clientMessaging.Enabled && !string.IsNullOrEmpty(_clientMessaging.FooterLink))
            {
                Uri footerUri;
                // The link is opened only if it parses as an absolute http or https address. A
                // bare host name without a scheme is rejected.
                if (TryGetWebLink(_clientMessaging.FooterLink, out footerUri))
                    ProcessHelper.RunProcess(footerUri.AbsoluteUri);
            }
        } // End of the function

        private static bool TryGetWebLink(string link, out Uri uri)
        {
            // The caller ensures link is non-empty. A value made only of whitespace trims to
            // empty, and TryCreate then fails.
            return Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        #endregion




        #endregion

        #region 
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// This hides the base field. Unqualified uses in this class refer to this Log out link,
        /// while base.lnkWebPortal is reached only through base.
        /// </summary>
        private new System.Windows.Forms.LinkLabel lnkWebPortal;
        private new System.Windows.Forms.Panel pbImage;
        /// <summary>
        /// This control sits inside pnlPromoImage, stretches the remote footer image, and handles
        /// clicks on the footer.
        /// </summary>
        private DorbeVex.Client.Library.UI.Controls.SPanel spnlPromoImage;
        private System.Windows.Forms.Panel pnlPromoImage;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // This runs whether or not disposing is true, so the base form always gets to release
            // its own resources.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lnkWebPortal = new System.Windows.Forms.LinkLabel();
            this.pbImage = new System.Windows.Forms.Panel();
            this.spnlPromoImage = new DorbeVex.Client.Library.UI.Controls.SPanel();
            this.pnlPromoImage = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(base.pbImage)).BeginInit();
            base.pbImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnBackupTb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreTb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSupportTb)).BeginInit();
            this.pnlBackup.SuspendLayout();
            this.pnlRestore.SuspendLayout();
            this.pnlSupport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnAdvancedTb)).BeginInit();
            this.pnlAdvanced.SuspendLayout();
            this.spnlPromoImage.SuspendLayout();
            this.pnlPromoImage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbImage
            // 
            base.pbImage.Controls.Add(this.pbImage);
            base.pbImage.Controls.Add(this.pnlPromoImage);
            base.pbImage.Controls.Add(this.lnkWebPortal);
            // 
            // btnUpgradeNow
            // 
            this.btnUpgradeNow.Location = new System.Drawing.Point(549, 68);
            // 
            // pnlBackup
            // 
            this.pnlBackup.Size = new System.Drawing.Size(427, 180);
            // 
            // pnlRestore
            // 
            this.pnlRestore.Size = new System.Drawing.Size(427, 180);
            // 
            // pnlSupport
            // 
            this.pnlSupport.Size = new System.Drawing.Size(427, 180);
            // 
            // lblPromo
            // 
            this.lblPromo.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblPromo.Margin = new System.Windows.Forms.Padding(0);
            this.lblPromo.MaximumSize = new System.Drawing.Size(510, 50);
            this.lblPromo.MinimumSize = new System.Drawing.Size(510, 14);
            this.lblPromo.Size = new System.Drawing.Size(510, 16);
            // 
            // lblPromoCaption
            // 
            this.lblPromoCaption.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            // 
            // lnkWebPortal
            // 
            base.lnkWebPortal.Location = new System.Drawing.Point(471, 283);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label2.Location = new System.Drawing.Point(3, 8);
            this.label2.Size = new System.Drawing.Size(78, 15);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label3.Location = new System.Drawing.Point(3, 7);
            this.label3.Size = new System.Drawing.Size(97, 15);
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label9.Location = new System.Drawing.Point(3, 7);
            this.label9.Size = new System.Drawing.Size(107, 15);
            // 
            // btnMenu
            // 
            this.btnMenu.Visible = false;
            // 
            // btnAdvancedTb
            // 
            this.btnAdvancedTb.Visible = true;
            // 
            // pnlAdvanced
            // 
            this.pnlAdvanced.Size = new System.Drawing.Size(427, 180);
            // 
            // lnkWebPortal
            // 
            this.lnkWebPortal.AutoSize = true;
            this.lnkWebPortal.BackColor = System.Drawing.Color.Transparent;
            this.lnkWebPortal.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lnkWebPortal.Location = new System.Drawing.Point(587, 283);
            this.lnkWebPortal.Name = "lnkWebPortal";
            this.lnkWebPortal.Size = new System.Drawing.Size(47, 16);
            this.lnkWebPortal.TabIndex = 24;
            this.lnkWebPortal.TabStop = true;
            this.lnkWebPortal.Text = "Log out";
            this.lnkWebPortal.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWebPortal_LinkClicked);
            this.lnkWebPortal.MouseEnter += new System.EventHandler(this.lnkWebPortal_MouseEnter);
            this.lnkWebPortal.MouseLeave += new System.EventHandler(this.lnkWebPortal_MouseLeave);
            // 
            // pbImage
            // 
            this.pbImage.BackColor = System.Drawing.Color.Transparent;
            this.pbImage.Location = new System.Drawing.Point(0, 0);
            this.pbImage.Margin = new System.Windows.Forms.Padding(0);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(725, 61);
            this.pbImage.TabIndex = 38;
            // 
            // spnlPromoImage
            // 
            this.spnlPromoImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spnlPromoImage.Blended = false;
            this.spnlPromoImage.BorderColor = System.Drawing.Color.Transparent;
            this.spnlPromoImage.CornerRadius = 0;
            this.spnlPromoImage.Cursor = System.Windows.Forms.Cursors.Hand;
            this.spnlPromoImage.GradientColor = System.Drawing.SystemColors.Control;
            this.spnlPromoImage.Location = new System.Drawing.Point(24, 9);
            this.spnlPromoImage.Margin = new System.Windows.Forms.Padding(0);
            this.spnlPromoImage.Name = "spnlPromoImage";
            this.spnlPromoImage.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.spnlPromoImage.Size = new System.Drawing.Size(675, 82);
            this.spnlPromoImage.TabIndex = 39;
            this.spnlPromoImage.Click += new System.EventHandler(this.spnlPromoImage_Click);
            // 
            // pnlPromoImage
            // 
            this.pnlPromoImage.BackColor = System.Drawing.Color.White;
            this.pnlPromoImage.Controls.Add(this.spnlPromoImage);
            this.pnlPromoImage.Location = new System.Drawing.Point(1, 337);
            this.pnlPromoImage.Name = "pnlPromoImage";
            this.pnlPromoImage.Size = new System.Drawing.Size(723, 100);
            this.pnlPromoImage.TabIndex = 37;
            // 
            // FrmWizardHomePageGeneric
            // 
            this.ClientSize = new System.Drawing.Size(725, 437);
            this.Name = "FrmWizardHomePage";
            this.Load += new System.EventHandler(this.FrmWizardHomePage_Load);
            ((System.ComponentModel.ISupportInitialize)(base.pbImage)).EndInit();
            base.pbImage.ResumeLayout(false);
            base.pbImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnBackupTb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreTb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSupportTb)).EndInit();
            this.pnlBackup.ResumeLayout(false);
            this.pnlBackup.PerformLayout();
            this.pnlRestore.ResumeLayout(false);
            this.pnlRestore.PerformLayout();
            this.pnlSupport.ResumeLayout(false);
            this.pnlSupport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnAdvancedTb)).EndInit();
            this.pnlAdvanced.ResumeLayout(false);
            this.pnlAdvanced.PerformLayout();
            this.spnlPromoImage.ResumeLayout(false);
            this.spnlPromoImage.PerformLayout();
            this.pnlPromoImage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
