using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.UI.UserControls
{
    public partial class OptionsChangePassword
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.Panel _bluePanel;
        private System.Windows.Forms.Label _changePasswordLabel;
        private ColorButton _changePasswordButton;
        private Label _reenterNewPasswordLabel;
        private Label _newPasswordLabel;
        private Label _oldPasswordLabel;
        private TextBox _oldPasswordTextBox;
        private TextBox _newPasswordTextBox;
        private TextBox _reenteredPasswordTextBox;
        private System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsChangePassword));
        private System.Windows.Forms.BindingSource _bindingSource;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._bluePanel = new System.Windows.Forms.Panel();
            this._changePasswordLabel = new System.Windows.Forms.Label();
            this._changePasswordButton = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this._reenterNewPasswordLabel = new System.Windows.Forms.Label();
            this._newPasswordLabel = new System.Windows.Forms.Label();
            this._oldPasswordLabel = new System.Windows.Forms.Label();
            this._oldPasswordTextBox = new System.Windows.Forms.TextBox();
            this._bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this._newPasswordTextBox = new System.Windows.Forms.TextBox();
            this._reenteredPasswordTextBox = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _bluePanel
            // 
            this._bluePanel.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this._bluePanel, "_bluePanel");
            this._bluePanel.Name = "_bluePanel";
            // 
            // _changePasswordLabel
            // 
            resources.ApplyResources(this._changePasswordLabel, "_changePasswordLabel");
            this._changePasswordLabel.Name = "_changePasswordLabel";
            // 
            // _changePasswordButton
            // 
            this._changePasswordButton.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this._bindingSource, "IsChangePasswordEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this._changePasswordButton, "_changePasswordButton");
            this._changePasswordButton.Name = "_changePasswordButton";
            this._changePasswordButton.Click += new System.EventHandler(this.OnChangePasswordButtonClicked);
            // 
            // _reenterNewPasswordLabel
            // 
            resources.ApplyResources(this._reenterNewPasswordLabel, "_reenterNewPasswordLabel");
            this._reenterNewPasswordLabel.Name = "_reenterNewPasswordLabel";
            // 
            // _newPasswordLabel
            // 
            resources.ApplyResources(this._newPasswordLabel, "_newPasswordLabel");
            this._newPasswordLabel.Name = "_newPasswordLabel";
            // 
            // _oldPasswordLabel
            // 
            resources.ApplyResources(this._oldPasswordLabel, "_oldPasswordLabel");
            this._oldPasswordLabel.Name = "_oldPasswordLabel";
            // 
            // _oldPasswordTextBox
            // 
            this._oldPasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._bindingSource, "OldPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this._oldPasswordTextBox, "_oldPasswordTextBox");
            this._oldPasswordTextBox.Name = "_oldPasswordTextBox";
            this._oldPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _bindingSource
            // 
            this._bindingSource.DataSource = typeof(DorbeVex.Client.Library.MVP.IChangePasswordPresenter);
            // 
            // _newPasswordTextBox
            // 
            this._newPasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._bindingSource, "NewPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this._newPasswordTextBox, "_newPasswordTextBox");
            this._newPasswordTextBox.Name = "_newPasswordTextBox";
            this._newPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _reenteredPasswordTextBox
            // 
            this._reenteredPasswordTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._bindingSource, "ReenteredNewPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this._reenteredPasswordTextBox, "_reenteredPasswordTextBox");
            this._reenteredPasswordTextBox.Name = "_reenteredPasswordTextBox";
            this._reenteredPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            this.errorProvider.DataSource = this._bindingSource;
            // 
            // OptionsChangePassword
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._reenteredPasswordTextBox);
            this.Controls.Add(this._newPasswordTextBox);
            this.Controls.Add(this._oldPasswordTextBox);
            this.Controls.Add(this._reenterNewPasswordLabel);
            this.Controls.Add(this._newPasswordLabel);
            this.Controls.Add(this._oldPasswordLabel);
            this.Controls.Add(this._changePasswordButton);
            this.Controls.Add(this._bluePanel);
            this.Controls.Add(this._changePasswordLabel);
            resources.ApplyResources(this, "$this");
            this.Name = "OptionsChangePassword";
            ((System.ComponentModel.ISupportInitialize)(this._bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
