/*
 * A WinForms user control that gathers search criteria (size in KB with a comparison, file type,
 * part of a filename, latest backup date) and turns them into a Filter and a readable RTF
 * description. Input change events, the constructor and the SelectedDate setter all call
 * UpdateDescriptionText. That method rebuilds both results from the current control values, shows
 * the description in the info box, stores it, replaces the Filter, and then raises ChangedFilter.
 * Callers read SearchFilter and FilterDescription after that event, and both come from the same
 * pass over the inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Common;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.UI.ValidatorControls;
using DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	/// <summary>
	/// Search files start object parameters
	/// </summary>
	public class SearchFiles : System.Windows.Forms.UserControl
	{
		#region ., --- PRIVATE .---

		private string _filterDescription = String.Empty;
		private Color _foreColor = SystemColors.ControlText;
		private Filter _searchFilter = new Filter();

		/// <summary>
		/// Serves as the "no date chosen" value. UpdateDescriptionText shows the any-date text for
		/// it and still passes it on as BackupDateTo, so the upper date bound lies past any real
		/// backup. Comparisons are exact, so a date only counts as today when it has no time part.
		/// </summary>
		private DateTime selectedDate = new DateTime(2999, 12, 31);

		#endregion
		private DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.DigitInputCondition condDigitInput;
		private DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.FilenameInputCondition condFilenameInput;
		private DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.FilenameValidateCondition condFilenameValidate;
		private DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox txtFilename;
		private DorbeVex.Client.Library.UI.Controls.SilentComboBox cmbType;
		private System.Windows.Forms.Label lbType;
		private System.Windows.Forms.Label lbFilename;
		private DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox txtSize;
		private System.Windows.Forms.Label lbSize;
		private System.ComponentModel.Container components;
		private DorbeVex.Client.Library.UI.Controls.SilentComboBox cmbCompare;
		private DorbeVex.Client.Library.UI.Controls.InfoBox infoBoxDescription;

		#region Methods

		/// <summary>
		/// Updates the description text and the search filter.
		/// </summary>
		private void UpdateDescriptionText(object sender, EventArgs e)
		{
			// The cast assumes each cmbType item is a FileTypeWrapper. typeFile is dereferenced
			// below for FileExt, so calling this with no item selected would throw there.
			FileTypeWrapper typeFile = (FileTypeWrapper) cmbType.SelectedItem;

			string size = string.Empty;
			// An empty size box means no size limit, both in this text and in the filter range
			// below.
			if (txtSize.Text.Length == 0)
				size = Resources.SearchFiles_SizeAny;
			else
				switch ((string)cmbCompare.SelectedItem)
				{
					case "=": size = String.Format(Resources.SearchFiles_SizeEqual, txtSize.Text); break;
					case ">": size = String.Format(Resources.SearchFiles_SizeMore, txtSize.Text); break;
					case "<": size = String.Format(Resources.SearchFiles_SizeLess, txtSize.Text); break;

					default: throw new NotSupportedException();
				}

			string date = string.Empty;
			if (selectedDate == DateTime.Today)
				date = Resources.SearchFiles_DateToday;
			else if (selectedDate == new DateTime(2999, 12, 31))
				date = Resources.SearchFiles_DateAny;
			else
				date = string.Format(Resources.SearchFiles_Date, selectedDate.ToString("d MMMM yyyy"));

			// Index 0 is described as any type, yet the filter below still takes FileExt from that
			// item.
			string type = (cmbType.SelectedIndex == 0) ? Resources.SearchFiles_TypeFileAny : String.Format(Resources.SearchFiles_TypeFile, typeFile);
			// The name is trimmed only for the emptiness test; the description quotes the
			// untrimmed text, while the filter gets the trimmed one.
			string filename = (txtFilename.Text.Trim().Length == 0) ? Resources.SearchFiles_NameFileAny : String.Format(Resources.SearchFiles_NameFile, txtFilename.Text);

			// Each Replace swaps every occurrence of its placeholder, and the finished text is
			// assigned to the info box as RTF.
			string text = Resources.SearchFiles_Description.Replace("{$SIZE}", size);
			text = text.Replace("{$DATE}", date);
			text = text.Replace("{$TYPE}", type);
			text = text.Replace("{$FILENAME}", filename);

			infoBoxDescription.Rtf = text;
			infoBoxDescription.Update();

			this._filterDescription = text;

			// A fresh Filter is built on each call instead of changing the old one, so a Filter a
			// caller already took from SearchFilter keeps its earlier criteria.
			this._searchFilter = new Filter();

			_searchFilter.FileName = txtFilename.Text.Trim();
			_searchFilter.FileExtensions = typeFile.FileExt;
			// The lower date bound is fixed, so the date range runs from that day up to
			// selectedDate.
			_searchFilter.BackupDateFrom = new DateTime(1900, 1, 1);
			_searchFilter.BackupDateTo = selectedDate;

			if (txtSize.Text.Length == 0)
			{
				_searchFilter.FileSizeInKbFrom = 0;
				_searchFilter.FileSizeInKbTo = long.MaxValue;
			}
			else
			{
				// Text that cannot be read as an int, for example "99999999999", is taken as the
				// largest size.
				int intSize;
				if (!int.TryParse( txtSize.Text, out intSize ))
					intSize = int.MaxValue;
				switch ((string) cmbCompare.SelectedItem)
				{
					// Worked example with 100 typed: "=" gives 100..100, ">" gives
					// 100..long.MaxValue, and "<" gives 0..99. So ">" includes the typed value
					// while "<" excludes it.
					case "=": { _searchFilter.FileSizeInKbFrom = intSize; _searchFilter.FileSizeInKbTo = intSize; } break;
					case ">": { _searchFilter.FileSizeInKbFrom = intSize; _searchFilter.FileSizeInKbTo = long.MaxValue; } break;
					case "<": { _searchFilter.FileSizeInKbFrom = 0; _searchFilter.FileSizeInKbTo = intSize - 1; } break;
						
					default: throw new NotSupportedException();
				}
			}

			// Raised only after the description and the new filter are both stored, so handlers
			// read current values.
			OnChangedFilter();
			this.Update();
		}

		#endregion


		#region Events

		public event EventHandler ChangedFilter;

		protected virtual void OnChangedFilter()
		{
			if (ChangedFilter != null)
				ChangedFilter(this, EventArgs.Empty);
		}

		#endregion

		#region Lisneners

		private void lbType_Click(object sender, EventArgs e)
		{
		}

		private void txtFilename_Validated(object sender, EventArgs e)
		{
			// TextChanged is also wired to UpdateDescriptionText, so the filter is rebuilt on each
			// keystroke and once more on validation.
			UpdateDescriptionText(sender, e);
		}

		private void txtSize_Validated(object sender, EventArgs e)
		{
			UpdateDescriptionText(sender, e);
		}

		#endregion

		#region Constructors

		public SearchFiles()
		{
			InitializeComponent();

			this.SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);

			// The type list is filled before any UpdateDescriptionText call, because that method
			// reads cmbType.SelectedItem.
			FilesTypes.FillComboBoxByFilesTypes(cmbType);

			// Index 2 is "<", the third item added in InitializeComponent. The direct call that
			// follows makes sure the description and filter are built before the control is used.
			cmbCompare.SelectedIndex = 2;
			UpdateDescriptionText(new Object(), new EventArgs());
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets text value of the filter.
		/// </summary>
		public string FilterDescription
		{
			get { return _filterDescription; }
		}

		/// <summary>
		/// Gets search filter.
		/// </summary>
		public Filter SearchFilter
		{
			// Returns the instance from the latest UpdateDescriptionText call; later input changes
			// replace it rather than update it.
			get { return _searchFilter; }
		}

		public DateTime SelectedDate
		{
			set
			{
				// Write-only; the stored date feeds both the description and BackupDateTo, so
				// setting it rebuilds them and raises ChangedFilter.
				selectedDate = value;
				UpdateDescriptionText(new Object(), new EventArgs());
			}
		}
		
		public override Color ForeColor
		{
			// Covers the labels and the description box only; the text and combo boxes take their
			// colour from TextBoxForeColor.
			get { return _foreColor; }
			set
			{
				_foreColor = value;

				infoBoxDescription.ForeColor = value;
				lbFilename.ForeColor = value;
				lbType.ForeColor = value;
				lbSize.ForeColor = value;
			}
		}

		/// <summary>
		/// The text box forecolor
		/// </summary>
		public Color TextBoxForeColor
		{
			// Reads the filename box only, though the setter also colours the type combo and the
			// size box.
			get { return txtFilename.ForeColor; }
			set
			{
				txtFilename.ForeColor = value;
				cmbType.ForeColor = value;
				txtSize.ForeColor = value;
			}
		}

		/// <summary>
		/// Gets or sets boldness of the inner labels.
		/// </summary>
		/// <value>If setted true inner labels are in bold font.</value>
		public bool BoldLabels
		{
			// Reports the filename label's font only; the setter gives all three labels a new font
			// with the same face and size, differing only in boldness.
			get { return lbFilename.Font.Bold; }
			set 
			{
				if (value)
				{
					lbFilename.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
					lbSize.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
					lbType.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
				}
				else
				{
					lbFilename.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
					lbSize.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
					lbType.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
				}
			}
		}

		/// <summary>
		/// Gets or sets description showing.
		/// </summary>
		/// <value>If setted true description is shown.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool ShowDescription
		{
			get { return infoBoxDescription.Visible; }
			set { infoBoxDescription.Visible = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public UI.Controls.InfoBox DescriptionBox
		{
			get { return infoBoxDescription; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string SizeTitle
		{
			get { return lbSize.Text; }
			set { lbSize.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string TypeTitle
		{
			get { return lbType.Text; }
			set { lbType.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string FileNameTitle
		{
			get { return lbFilename.Text; }
			set { lbFilename.Text = value; }
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.infoBoxDescription = new DorbeVex.Client.Library.UI.Controls.InfoBox();
			this.txtFilename = new DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox();
			this.condFilenameInput = new DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.FilenameInputCondition();
			this.condFilenameValidate = new DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.FilenameValidateCondition();
			this.cmbType = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.lbFilename = new System.Windows.Forms.Label();
			this.lbType = new System.Windows.Forms.Label();
			this.txtSize = new DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox();
			this.condDigitInput = new DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.DigitInputCondition();
			this.lbSize = new System.Windows.Forms.Label();
			this.cmbCompare = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
			this.SuspendLayout();
			// 
			// infoBoxDescription
			// 
			this.infoBoxDescription.AllowBold = false;
			this.infoBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.infoBoxDescription.BackColor = System.Drawing.Color.Transparent;
			this.infoBoxDescription.BorderColor = System.Drawing.Color.Black;
			this.infoBoxDescription.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.infoBoxDescription.ImageMarginLeft = 10;
			this.infoBoxDescription.ImageMarginTop = 10;
			this.infoBoxDescription.InfoImage = null;
			this.infoBoxDescription.Location = new System.Drawing.Point(2, 284);
			this.infoBoxDescription.Name = "infoBoxDescription";
			this.infoBoxDescription.Rtf = "";
			this.infoBoxDescription.Size = new System.Drawing.Size(526, 74);
			this.infoBoxDescription.TabIndex = 18;
			this.infoBoxDescription.TextMarginRigth = 20;
			this.infoBoxDescription.TextMarginTop = 15;
			// 
			// txtFilename
			// 
			this.txtFilename.BackColor = System.Drawing.Color.White;
			this.txtFilename.DefaultText = null;
			this.txtFilename.InputCondition = this.condFilenameInput;
			this.txtFilename.Location = new System.Drawing.Point(283, 205);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.PasswordChar = '\0';
			this.txtFilename.ShowErrorProvider = false;
			this.txtFilename.Size = new System.Drawing.Size(181, 20);
			this.txtFilename.TabIndex = 3;
			this.txtFilename.ValidatingCondition = this.condFilenameValidate;
			this.txtFilename.ValidatingName = "Filename";
			this.txtFilename.TextChanged += new System.EventHandler(this.UpdateDescriptionText);
			this.txtFilename.Validated += new System.EventHandler(this.txtFilename_Validated);
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.DropDownWidth = 250;
			this.cmbType.ItemHeight = 13;
			this.cmbType.Location = new System.Drawing.Point(283, 141);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(181, 21);
			this.cmbType.TabIndex = 2;
			this.cmbType.SelectedIndexChanged += new System.EventHandler(this.UpdateDescriptionText);
			// 
			// lbFilename
			// 
			this.lbFilename.BackColor = System.Drawing.Color.Transparent;
			this.lbFilename.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbFilename.Location = new System.Drawing.Point(283, 182);
			this.lbFilename.Name = "lbFilename";
			this.lbFilename.Size = new System.Drawing.Size(181, 23);
			this.lbFilename.TabIndex = 15;
			this.lbFilename.Text = "All or part of the filename";
			this.lbFilename.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbType
			// 
			this.lbType.BackColor = System.Drawing.Color.Transparent;
			this.lbType.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbType.Location = new System.Drawing.Point(283, 117);
			this.lbType.Name = "lbType";
			this.lbType.Size = new System.Drawing.Size(181, 23);
			this.lbType.TabIndex = 14;
			this.lbType.Text = "What type is it?";
			this.lbType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbType.Click += new System.EventHandler(this.lbType_Click);
			// 
			// txtSize
			// 
			this.txtSize.BackColor = System.Drawing.Color.White;
			this.txtSize.DefaultText = null;
			this.txtSize.InputCondition = this.condDigitInput;
			this.txtSize.Location = new System.Drawing.Point(329, 77);
			this.txtSize.Name = "txtSize";
			this.txtSize.PasswordChar = '\0';
			this.txtSize.ShowErrorProvider = false;
			this.txtSize.Size = new System.Drawing.Size(135, 20);
			this.txtSize.TabIndex = 1;
			this.txtSize.ValidatingCondition = null;
			this.txtSize.ValidatingName = null;
			this.txtSize.TextChanged += new System.EventHandler(this.UpdateDescriptionText);
			this.txtSize.Validated += new System.EventHandler(this.txtSize_Validated);
			// 
			// lbSize
			// 
			this.lbSize.BackColor = System.Drawing.Color.Transparent;
			this.lbSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbSize.Location = new System.Drawing.Point(283, 53);
			this.lbSize.Name = "lbSize";
			this.lbSize.Size = new System.Drawing.Size(181, 23);
			this.lbSize.TabIndex = 12;
			this.lbSize.Text = "What size is it (KB)?";
			this.lbSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbCompare
			// 
			this.cmbCompare.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCompare.ItemHeight = 13;
			this.cmbCompare.Items.AddRange(new object[] {
            "=",
            ">",
            "<"});
			this.cmbCompare.Location = new System.Drawing.Point(283, 77);
			this.cmbCompare.Name = "cmbCompare";
			this.cmbCompare.Size = new System.Drawing.Size(42, 21);
			this.cmbCompare.TabIndex = 0;
			this.cmbCompare.SelectedIndexChanged += new System.EventHandler(this.UpdateDescriptionText);
			// 
			// SearchFiles
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.cmbCompare);
			this.Controls.Add(this.infoBoxDescription);
			this.Controls.Add(this.txtFilename);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.lbFilename);
			this.Controls.Add(this.lbType);
			this.Controls.Add(this.txtSize);
			this.Controls.Add(this.lbSize);
			this.Name = "SearchFiles";
			this.Size = new System.Drawing.Size(528, 358);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
