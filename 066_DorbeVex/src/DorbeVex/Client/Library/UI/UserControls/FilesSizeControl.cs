/*
 * Shows a file count and a total size in a two-by-two label grid. Header labels sit in the top row
 * and values in the bottom row, with the count on the left and the size on the right. Setting
 * FilesCount or FilesSize rewrites the matching value label at once. HideHeader collapses the
 * header row, and TextSizeDelta re-fonts all four labels.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls
{
	public class FilesSizeControl : VALSAFENUserControl
	{
		private int _filesCount;

		private long _filesSize;

		private bool _hideHeader;

		private short _textSizeDelta;

		private IContainer components;

		private Label labelFileSizeValue;

		private Label labelFilesCountValue;

		private Label labelFilesCount;

		private TableLayoutPanel tableLayoutPanel1;

		private Label labelFileSize;

		private Color _headersColor = Color.DarkGray;

		public Color HeadersColor
		{
			get
			{
				return _headersColor;
			}
			set
			{
				// Both header labels take the new color. Assigning the current color does nothing.
				if (_headersColor != value)
				{
					_headersColor = value;
					labelFilesCount.ForeColor = value;
					labelFileSize.ForeColor = value;
				}
			}
		}

		public bool HideHeader
		{
			get
			{
				return _hideHeader;
			}
			set
			{
				if (_hideHeader != value)
				{
					_hideHeader = value;
					labelFilesCount.Visible = !_hideHeader;
					labelFileSize.Visible = !_hideHeader;
					// A shown header row takes 30 percent of the height. Hiding it sets an
					// absolute height of 0, which leaves the space to the value row.
					if (!_hideHeader)
					{
						tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Percent;
						tableLayoutPanel1.RowStyles[0].Height = 30f;
					}
					else
					{
						tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
						tableLayoutPanel1.RowStyles[0].Height = 0f;
					}
				}
			}
		}

		public long FilesSize
		{
			get
			{
				return _filesSize;
			}
			set
			{
				_filesSize = value;
				// The label shows the size formatted by ToSizeString.
				labelFileSizeValue.Text = _filesSize.ToSizeString();
			}
		}

		public int FilesCount
		{
			get
			{
				return _filesCount;
			}
			set
			{
				_filesCount = value;
				labelFilesCountValue.Text = _filesCount.ToString();
			}
		}

		public short TextSizeDelta
		{
			get
			{
				return _textSizeDelta;
			}
			set
			{
				// Setting the current delta again leaves the fonts untouched.
				if (_textSizeDelta != value)
				{
					_textSizeDelta = value;
					SetDeltaToControl(labelFilesCount);
					SetDeltaToControl(labelFileSize);
					SetDeltaToControl(labelFilesCountValue);
					SetDeltaToControl(labelFileSizeValue);
				}
			}
		}

		public FilesSizeControl()
		{
			InitializeComponent();
		}

		private void SetDeltaToControl(Label control)
		{
			// Builds a new font whose size is the label's current point size plus TextSizeDelta.
			control.Font = new Font(control.Font.FontFamily, control.Font.SizeInPoints + TextSizeDelta, control.Font.Style, GraphicsUnit.Point);
			control.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Texts and layout come from the control's resources. Only the colors and grid cells are
		/// set here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilesSizeControl));
			this.labelFileSizeValue = new System.Windows.Forms.Label();
			this.labelFilesCountValue = new System.Windows.Forms.Label();
			this.labelFilesCount = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.labelFileSize = new System.Windows.Forms.Label();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// labelFileSizeValue
			resources.ApplyResources(this.labelFileSizeValue, "labelFileSizeValue");
			this.labelFileSizeValue.BackColor = System.Drawing.Color.Transparent;
			this.labelFileSizeValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.labelFileSizeValue.Name = "labelFileSizeValue";
			// labelFilesCountValue
			resources.ApplyResources(this.labelFilesCountValue, "labelFilesCountValue");
			this.labelFilesCountValue.BackColor = System.Drawing.Color.Transparent;
			this.labelFilesCountValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(119)))), ((int)(((byte)(170)))));
			this.labelFilesCountValue.Name = "labelFilesCountValue";
			// labelFilesCount
			resources.ApplyResources(this.labelFilesCount, "labelFilesCount");
			this.labelFilesCount.BackColor = System.Drawing.Color.Transparent;
			this.labelFilesCount.ForeColor = System.Drawing.Color.DarkGray;
			this.labelFilesCount.Name = "labelFilesCount";
			// tableLayoutPanel1
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.labelFileSize, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelFilesCountValue, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelFilesCount, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelFileSizeValue, 1, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// labelFileSize
			resources.ApplyResources(this.labelFileSize, "labelFileSize");
			this.labelFileSize.BackColor = System.Drawing.Color.Transparent;
			this.labelFileSize.ForeColor = System.Drawing.Color.DarkGray;
			this.labelFileSize.Name = "labelFileSize";
			// FilesSizeControl
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "FilesSizeControl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
