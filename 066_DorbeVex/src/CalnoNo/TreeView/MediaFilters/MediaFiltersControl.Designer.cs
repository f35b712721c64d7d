namespace CalnoNo.TreeView.MediaFilters
{
    partial class MediaFiltersControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.VideoFilterControl = new MediaFilterControl();
            this.MusicFilterControl = new MediaFilterControl();
            this.ImagesFilterControl = new MediaFilterControl();
            this.DocumentsFilterControl = new MediaFilterControl();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // VideoFilterControl
            // 
            this.VideoFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.VideoFilterControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.VideoFilterControl.FilesCount = 0;
            this.VideoFilterControl.FilesSize = "0";
            this.VideoFilterControl.FilterImage = null;
            this.VideoFilterControl.FilterName = "Video";
            this.VideoFilterControl.FilterSelected = false;
            this.VideoFilterControl.FiltersExtensions = null;
            this.VideoFilterControl.InProgress = false;
            this.VideoFilterControl.Location = new System.Drawing.Point(16, 196);
            this.VideoFilterControl.Name = "VideoFilterControl";
            this.VideoFilterControl.QuestionMarkXLocation = 109;
            this.VideoFilterControl.Size = new System.Drawing.Size(283, 37);
            this.VideoFilterControl.TabIndex = 7;
            this.VideoFilterControl.FilterCheckedChanged += new System.EventHandler(this.VideoFilterControl_FilterCheckedChanged);
            // 
            // MusicFilterControl
            // 
            this.MusicFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.MusicFilterControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.MusicFilterControl.FilesCount = 0;
            this.MusicFilterControl.FilesSize = "0";
            this.MusicFilterControl.FilterImage = null;
            this.MusicFilterControl.FilterName = "Music";
            this.MusicFilterControl.FilterSelected = false;
            this.MusicFilterControl.FiltersExtensions = null;
            this.MusicFilterControl.InProgress = false;
            this.MusicFilterControl.Location = new System.Drawing.Point(16, 144);
            this.MusicFilterControl.Name = "MusicFilterControl";
            this.MusicFilterControl.QuestionMarkXLocation = 109;
            this.MusicFilterControl.Size = new System.Drawing.Size(283, 37);
            this.MusicFilterControl.TabIndex = 6;
            this.MusicFilterControl.FilterCheckedChanged += new System.EventHandler(this.MusicFilterControl_FilterCheckedChanged);
            // 
            // ImagesFilterControl
            // 
            this.ImagesFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.ImagesFilterControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ImagesFilterControl.FilesCount = 0;
            this.ImagesFilterControl.FilesSize = "0";
            this.ImagesFilterControl.FilterImage = null;
            this.ImagesFilterControl.FilterName = "Images";
            this.ImagesFilterControl.FilterSelected = false;
            this.ImagesFilterControl.FiltersExtensions = null;
            this.ImagesFilterControl.InProgress = false;
            this.ImagesFilterControl.Location = new System.Drawing.Point(16, 92);
            this.ImagesFilterControl.Name = "ImagesFilterControl";
            this.ImagesFilterControl.QuestionMarkXLocation = 109;
            this.ImagesFilterControl.Size = new System.Drawing.Size(283, 37);
            this.ImagesFilterControl.TabIndex = 5;
            this.ImagesFilterControl.FilterCheckedChanged += new System.EventHandler(this.ImagesFilterControl_FilterCheckedChanged);
            // 
            // DocumentsFilterControl
            // 
            this.DocumentsFilterControl.BackColor = System.Drawing.Color.Transparent;
            this.DocumentsFilterControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.DocumentsFilterControl.FilesCount = 0;
            this.DocumentsFilterControl.FilesSize = "0";
            this.DocumentsFilterControl.FilterImage = null;
            this.DocumentsFilterControl.FilterName = "Documents";
            this.DocumentsFilterControl.FilterSelected = false;
            this.DocumentsFilterControl.FiltersExtensions = null;
            this.DocumentsFilterControl.InProgress = false;
            this.DocumentsFilterControl.Location = new System.Drawing.Point(16, 39);
            this.DocumentsFilterControl.Name = "DocumentsFilterControl";
            this.DocumentsFilterControl.QuestionMarkXLocation = 109;
            this.DocumentsFilterControl.Size = new System.Drawing.Size(283, 37);
            this.DocumentsFilterControl.TabIndex = 4;
            this.DocumentsFilterControl.FilterCheckedChanged += new System.EventHandler(this.DocumentsFilterControl_FilterCheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label1.Location = new System.Drawing.Point(13, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(158, 14);
            this.label1.TabIndex = 8;
            this.label1.Text = "Please setup filter type:";
            // 
            // MediaFiltersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.VideoFilterControl);
            this.Controls.Add(this.MusicFilterControl);
            this.Controls.Add(this.ImagesFilterControl);
            this.Controls.Add(this.DocumentsFilterControl);
            this.Name = "MediaFiltersControl";
            this.Size = new System.Drawing.Size(309, 311);
            this.Load += new System.EventHandler(this.MediaFiltersControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private MediaFilterControl DocumentsFilterControl;
        private MediaFilterControl ImagesFilterControl;
        private MediaFilterControl MusicFilterControl;
        private MediaFilterControl VideoFilterControl;
        private System.Windows.Forms.Label label1;
    }
}
