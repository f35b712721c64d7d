using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoNo.TreeView.MediaFilters
{
    /// <summary>
    /// One media filter's row of MediaFiltersControl, which the first commit does not hold: the
    /// filter's check box with its image and name, the count and size of the files it found, a
    /// question mark whose tip lists the filter's extensions, and a scanning note while it scans.
    /// FilterCheckedChanged is raised when the check box changes.
    /// </summary>
    public class MediaFilterControl : UserControl, IMediaFilterControl
    {
        private readonly CheckBox chkFilter = new CheckBox();
        private readonly PictureBox pbImage = new PictureBox();
        private readonly Label lblFiles = new Label();
        private readonly Label lblQuestionMark = new Label();
        private readonly ToolTip toolTip = new ToolTip();
        private bool inProgress;
        private int filesCount;
        private string filesSize;
        private string filtersExtensions;

        public event EventHandler FilterCheckedChanged;

        public MediaFilterControl()
        {
            pbImage.SetBounds(0, 2, 32, 32);
            pbImage.SizeMode = PictureBoxSizeMode.Zoom;
            chkFilter.SetBounds(36, 0, 110, 18);
            chkFilter.CheckedChanged += (s, e) => { if (FilterCheckedChanged != null) FilterCheckedChanged(this, e); };
            lblQuestionMark.Text = "?";
            lblQuestionMark.AutoSize = true;
            lblQuestionMark.Top = 2;
            lblFiles.SetBounds(36, 19, 240, 16);
            Controls.AddRange(new Control[] { pbImage, chkFilter, lblQuestionMark, lblFiles });
        }

        public bool InProgress
        {
            get { return inProgress; }
            set { inProgress = value; ShowFiles(); }
        }

        public string FilterName
        {
            get { return chkFilter.Text; }
            set { chkFilter.Text = value; }
        }

        public bool FilterSelected
        {
            get { return chkFilter.Checked; }
            set { chkFilter.Checked = value; }
        }

        public int FilesCount
        {
            get { return filesCount; }
            set { filesCount = value; ShowFiles(); }
        }

        public string FilesSize
        {
            get { return filesSize; }
            set { filesSize = value; ShowFiles(); }
        }

        public Image FilterImage
        {
            get { return pbImage.Image; }
            set { pbImage.Image = value; }
        }

        public string FiltersExtensions
        {
            get { return filtersExtensions; }
            set { filtersExtensions = value; toolTip.SetToolTip(lblQuestionMark, value); }
        }

        public int QuestionMarkXLocation
        {
            get { return lblQuestionMark.Left; }
            set { lblQuestionMark.Left = value; }
        }

        private void ShowFiles()
        {
            lblFiles.Text = inProgress ? "..." : string.Format("{0} ({1})", filesCount, filesSize);
        }
    }
}
