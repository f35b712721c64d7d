namespace VALSAFEN.Installer.WixSharp.UI
{
    partial class ProgressFrm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            OkBtn = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            CancelBtn = new System.Windows.Forms.Button();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            netFrameworkRequiredLbl = new System.Windows.Forms.Label();
            DownloadProgressBar = new System.Windows.Forms.ProgressBar();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // OkBtn
            // 
            OkBtn.Location = new System.Drawing.Point(259, 150);
            OkBtn.Margin = new System.Windows.Forms.Padding(11, 10, 11, 10);
            OkBtn.Name = "OkBtn";
            OkBtn.Size = new System.Drawing.Size(179, 28);
            OkBtn.TabIndex = 0;
            OkBtn.Text = "Download and Install";
            OkBtn.UseVisualStyleBackColor = true;
            OkBtn.Click += OkBtn_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(label1, 3);
            label1.Dock = System.Windows.Forms.DockStyle.Fill;
            label1.Font = new System.Drawing.Font("Segoe UI", 9F);
            label1.Location = new System.Drawing.Point(27, 54);
            label1.Margin = new System.Windows.Forms.Padding(27, 6, 27, 12);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(527, 30);
            label1.TabIndex = 1;
            label1.Text = "After .Net Framework is installed, restart your computer to continue installing the app.\r\nNote: Once the installation of .NET Framework starts, you will not be able to cancel it.";
            // 
            // CancelBtn
            // 
            CancelBtn.Location = new System.Drawing.Point(460, 150);
            CancelBtn.Margin = new System.Windows.Forms.Padding(11, 10, 21, 10);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new System.Drawing.Size(100, 28);
            CancelBtn.TabIndex = 2;
            CancelBtn.Text = "Cancel";
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += CancelBtn_Click;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.Controls.Add(netFrameworkRequiredLbl, 0, 0);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(DownloadProgressBar, 0, 2);
            tableLayoutPanel1.Controls.Add(OkBtn, 1, 3);
            tableLayoutPanel1.Controls.Add(CancelBtn, 2, 3);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(581, 190);
            tableLayoutPanel1.TabIndex = 4;
            // 
            // netFrameworkRequiredLbl
            // 
            netFrameworkRequiredLbl.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(netFrameworkRequiredLbl, 3);
            netFrameworkRequiredLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            netFrameworkRequiredLbl.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            netFrameworkRequiredLbl.Location = new System.Drawing.Point(27, 25);
            netFrameworkRequiredLbl.Margin = new System.Windows.Forms.Padding(27, 25, 27, 6);
            netFrameworkRequiredLbl.Name = "netFrameworkRequiredLbl";
            netFrameworkRequiredLbl.Size = new System.Drawing.Size(527, 17);
            netFrameworkRequiredLbl.TabIndex = 4;
            netFrameworkRequiredLbl.Text = "This app requires .NET Framework ";
            // 
            // DownloadProgressBar
            // 
            tableLayoutPanel1.SetColumnSpan(DownloadProgressBar, 3);
            DownloadProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            DownloadProgressBar.Location = new System.Drawing.Point(11, 106);
            DownloadProgressBar.Margin = new System.Windows.Forms.Padding(11, 10, 21, 10);
            DownloadProgressBar.MaximumSize = new System.Drawing.Size(0, 25);
            DownloadProgressBar.Name = "DownloadProgressBar";
            DownloadProgressBar.Size = new System.Drawing.Size(549, 24);
            DownloadProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            DownloadProgressBar.TabIndex = 3;
            DownloadProgressBar.Visible = false;
            // 
            // ProgressFrm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new System.Drawing.Size(581, 190);
            Controls.Add(tableLayoutPanel1);
            Margin = new System.Windows.Forms.Padding(4);
            Name = "ProgressFrm";
            Text = "4534";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label netFrameworkRequiredLbl;
        private System.Windows.Forms.ProgressBar DownloadProgressBar;
    }
}
