/*
 * Dialog that asks where recovered files go, leaving the input and checks to a RecoverPathControl
 * bound to the global account. Next closes with OK only when TrySave succeeds; Cancel closes with
 * Cancel. Callers read the path and options from the control through the properties after the
 * dialog closes.
 */
namespace DorbeVex.Client.Library.UI;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Controls;
using Properties;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.UI.Controls;

public class FrmRecoveryPath : VALSAFENForm
{
    private Controls.SeparatorLine _line;

    private IContainer components;

    private ColorButton btnCancel;

    private ColorButton btnNext;

    private OldWizards.Online.Recovery.RecoverPathControl recoverPathControl;

    public FrmRecoveryPath()
    {
        this.InitializeComponent();
        this.recoverPathControl.UserAccount = VALSAFEN.Client.Core.Global.Account;
    }

    public string RecoveryPath => this.recoverPathControl.RecoveryPath;

    public bool OriginalPathInclude => this.recoverPathControl.OriginalPathInclude;

    public bool RecoverAllVersion => this.recoverPathControl.RecoverAllVersion;

    public bool SaveToOriginalLocation => this.recoverPathControl.SaveToOriginalLocation;

    /// <summary>
    /// If TrySave returns false, DialogResult stays unset and the dialog remains open.
    /// </summary>
    private void btnNext_Click(object sender, EventArgs e)
    {
        if (this.recoverPathControl.TrySave())
        {
            this.DialogResult = DialogResult.OK;
        }
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(FrmRecoveryPath));
        this._line = new Controls.SeparatorLine();
        this.recoverPathControl = new OldWizards.Online.Recovery.RecoverPathControl();
        this.btnCancel = new ColorButton();
        this.btnNext = new ColorButton();
        this.SuspendLayout();
        // 
        // _line
        // 
        resources.ApplyResources(this._line, "_line");
        this._line.Name = "_line";
        this._line.Orientation = Orientation.Horizontal;
        this._line.TabStop = false;
        // 
        // recoverPathControl
        // 
        resources.ApplyResources(this.recoverPathControl, "recoverPathControl");
        this.recoverPathControl.BackColor = Color.FromArgb(0, 0, 0, 0);
        this.recoverPathControl.Name = "recoverPathControl";
        this.recoverPathControl.OriginalPathInclude = true;
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = DialogResult.Cancel;
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnNext
        // 
        resources.ApplyResources(this.btnNext, "btnNext");
        this.btnNext.Name = "btnNext";
        this.btnNext.UseVisualStyleBackColor = true;
        this.btnNext.Click += this.btnNext_Click;
        // 
        // FrmRecoveryPath
        // 
        resources.ApplyResources(this, "$this");
        this.AcceptButton = this.btnNext;
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnNext);
        this.Controls.Add(this.recoverPathControl);
        this.Controls.Add(this._line);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FrmRecoveryPath";
        this.ShowInTaskbar = false;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }
}
