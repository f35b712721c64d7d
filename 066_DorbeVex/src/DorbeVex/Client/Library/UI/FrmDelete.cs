using System;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Shows the progress of a delete processor that the caller runs on its own thread, and closes
    /// when the processor reports Finish. The processor may finish before the dialog is shown;
    /// it then closes as soon as it is shown. A finish with an error message shows the message
    /// and sets FinishedWithError, so that the caller leaves its tree as it was.
    /// </summary>
    public class FrmDelete : VALSAFENForm
    {
        private volatile bool finished;
        private string errorMessage;
        private Label lblProgress;
        private ProgressBar progressBar;

        public FrmDelete(IDeleteProcessor processor)
        {
            this.InitializeComponent();
            this.Text = ApplicationSettings.ApplicationCaption;

            processor.Progress += this.Processor_Progress;
            processor.Finish += this.Processor_Finish;
        }

        public bool FinishedWithError
        {
            get { return this.errorMessage != null; }
        }

        private void Processor_Progress(object sender, DeleteProgressEventArgs args)
        {
            if (this.IsHandleCreated)
                this.BeginInvoke(new Action(() => this.ShowProgress(args)));
        }

        private void Processor_Finish(object sender, FinishDeleteEventArgs args)
        {
            this.errorMessage = string.IsNullOrEmpty(args.ErrorMessage) ? null : args.ErrorMessage;
            this.finished = true;
            if (this.IsHandleCreated)
                this.BeginInvoke(new Action(this.CloseFinished));
        }

        private void ShowProgress(DeleteProgressEventArgs args)
        {
            int total = args.FilesTotal + args.FoldersTotal;
            int processed = args.FilesProcessed + args.FoldersProcessed;
            this.progressBar.Maximum = Math.Max(total, 1);
            this.progressBar.Value = Math.Min(processed, this.progressBar.Maximum);
            this.lblProgress.Text = string.Format("Deleted {0} of {1} files and {2} of {3} folders.",
                args.FilesProcessed, args.FilesTotal, args.FoldersProcessed, args.FoldersTotal);
        }

        private void CloseFinished()
        {
            if (this.IsDisposed)
                return;

            if (this.FinishedWithError)
                ElriVia.Show(this, this.errorMessage, ElriViaButtons.OK, MessageBoxIcon.Error);
            this.Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (this.finished)
                this.CloseFinished();
        }

        private void InitializeComponent()
        {
            this.lblProgress = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // lblProgress
            // 
            this.lblProgress.Location = new Point(12, 12);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new Size(360, 32);
            this.lblProgress.Text = "Deleting the selected files from the backup...";
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 50);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(360, 20);
            // 
            // FrmDelete
            // 
            this.ClientSize = new Size(384, 84);
            this.ControlBox = false;
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FrmDelete";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
