/*
 * Shows the results of one or more smart-scanner accumulators as a virtual list of files, one
 * accumulator at a time, picked from an owner-drawn combo box. On load, each enabled accumulator
 * is added to the combo box, and selecting one makes it the current source: the list's virtual
 * size is set to its file count and rows are built on demand from it. Clicking a column header
 * sorts the current accumulator in place, and the list then refreshes. Items can be opened through
 * the context menu or by double-click via the operating system shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;

namespace DorbeVex.Client.Library.UI
{
    public class FrmSmartScannerResults : VALSAFENForm
    {
        /// <summary>
        /// Held as given and searched by display name whenever the combo box selection changes.
        /// </summary>
        private readonly SmartScannerAccumulator[] accumulators;
        /// <summary>
        /// Set only by the combo box selection handler; every row lookup, sort and open reads from
        /// it.
        /// </summary>
        private SmartScannerAccumulator currentAccumulator;
        private IContainer components;
        private Label lbl_backupsettingname;
        private PictureComboBox lst_scnaccumulators;
        private ListViewWithSortMark lst_scnobjects;
        private ColumnHeader lst_scnobjects_name;
        private ColumnHeader lst_scnobjects_path;
        private ColumnHeader lst_scnobjects_type;
        private ColumnHeader lst_scnobjects_size;
        private ColumnHeader lst_scnobjects_date;
        private ColorButton sor_btn_close;
        private ContextMenuStrip sor_lst_cms;
        private ToolStripMenuItem sor_lst_cms_opendir;
        private ToolStripMenuItem sor_lst_cms_openfile;
        private ImageList sor_lst_il;
        private Panel sor_lst_scnobjects_host;

        public FrmSmartScannerResults(SmartScannerAccumulator[] accumulators, ImageList images = null)
        {
            Guard.AgainstNull(accumulators, "accumulators");
            InitializeComponent();
            this.accumulators = accumulators;
            // A null image list is allowed: the load handler then gives each combo box entry image
            // index -1.
            lst_scnaccumulators.ImageList = images;
        }

        private void OpenNode(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void OpenFile(object sender, EventArgs e)
        {
            OpenSelectedDir();
        }

        /// <summary>
        /// Opens the parent of the selected unit (the "opendir" menu item), not the unit itself;
        /// does nothing for a unit with no parent.
        /// </summary>
        private void OpenSelected()
        {
            var d = SelectedDataUnit();
            if (d == null)
                return;
            if (d.Parent() == null)
                return;
            Open(d.Parent());
        }

        /// <summary>
        /// Opens the selected unit itself; used by the "openfile" menu item and by double-click.
        /// </summary>
        private void OpenSelectedDir()
        {
            var d = SelectedDataUnit();
            if (d == null)
                return;
            Open(d);
        }

        private void Open(DataUnit d)
        {
            if (!d.Exists())
            {
                ElriVia.Show(this,
                                   string.Format(Resources.FrmSmartScannerResults_OpenNode_0_was_deleted_or_moved_FormatMsg,
                                                 d.PathWeak()), Text, ElriViaButtons.OK,
                                   MessageBoxIcon.Warning);
                return;
            }

            // Shell execute lets the system pick the handler for the path, such as the associated
            // program for a file.
            var process = new Process
                              {
                                  StartInfo =
                                      {
                                          FileName = d.PathWeak(),
                                          UseShellExecute = true,
                                          WindowStyle = ProcessWindowStyle.Normal
                                      }
                              };
            process.Start();
        }

        private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // Rows are asked for by index, so the index order is whatever the last column sort
            // left in the current accumulator.
            var du = currentAccumulator.Get(e.ItemIndex);
            e.Item = CreateItem(du);
        }

        private ListViewItem CreateItem(DataUnit d)
        {
            var item = new ListViewItem(d.Name);
            // Icons are cached in the list's image list by extension: the first ".txt" row adds
            // the shell icon, and later ".txt" rows reuse its index.
            var imageindex = sor_lst_il.Images.IndexOfKey(d.Extension);
            // An empty extension skips the lookup, so the row keeps index -1 and shows no icon.
            if (imageindex == -1 && !string.IsNullOrEmpty(d.Extension))
            {
                sor_lst_il.Images.Add(d.Extension, Tools.Icons.IconFromExtensionShell(d.Extension, Tools.Icons.SystemIconSize.Small));
                imageindex = sor_lst_il.Images.IndexOfKey(d.Extension);
            }
            item.ImageIndex = imageindex;
            item.SubItems.Add(d.Parent().PathWeak());
            item.SubItems.Add(FileInfoService.GetFileTypeDescriptionByExtension(d.Extension));
            item.SubItems.Add(d.Size.ToSizeString());
            item.SubItems.Add(d.ModificationTime.ToString(Thread.CurrentThread.CurrentUICulture));
            return item;
        }

        private DataUnit SelectedDataUnit()
        {
            // With single selection on, at most one index is ever selected.
            if (lst_scnobjects.SelectedIndices.Count == 0)
                return null;
            return currentAccumulator.Get(lst_scnobjects.SelectedIndices[0]);
        }

        private void OnDblClick(object sender, MouseEventArgs e)
        {
            var item = lst_scnobjects.GetItemAt(e.X, e.Y);
            // A double-click on empty space below the rows finds no item and opens nothing.
            if (item == null)
                return;
            OpenSelectedDir();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In the load handler, setting SelectedIndex to 0 on the first enabled accumulator raises
        /// the selection event that sets the current accumulator. If two accumulators share a
        /// display name, the handler resolves to the first one in the array.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof (FrmSmartScannerResults));
            lbl_backupsettingname = new Label();
            sor_lst_cms = new ContextMenuStrip(components);
            sor_lst_cms_opendir = new ToolStripMenuItem();
            sor_lst_cms_openfile = new ToolStripMenuItem();
            sor_lst_il = new ImageList(components);
            lst_scnobjects = new ListViewWithSortMark();
            lst_scnobjects_name = new ColumnHeader();
            lst_scnobjects_path = new ColumnHeader();
            lst_scnobjects_type = new ColumnHeader();
            lst_scnobjects_size = new ColumnHeader();
            lst_scnobjects_date = new ColumnHeader();
            sor_btn_close = new ColorButton();
            lst_scnaccumulators = new PictureComboBox();
            sor_lst_scnobjects_host = new Panel();
            sor_lst_cms.SuspendLayout();
            sor_lst_scnobjects_host.SuspendLayout();
            SuspendLayout();
            // 
            // lbl_backupsettingname
            // 
            resources.ApplyResources(lbl_backupsettingname, "lbl_backupsettingname");
            lbl_backupsettingname.BackColor = Color.Transparent;
            lbl_backupsettingname.ForeColor = SystemColors.ControlText;
            lbl_backupsettingname.Name = "lbl_backupsettingname";
            // 
            // sor_lst_cms
            // 
            sor_lst_cms.Items.AddRange(new ToolStripItem[] {
            sor_lst_cms_opendir,
            sor_lst_cms_openfile});
            sor_lst_cms.Name = "sor_lst_cms";
            resources.ApplyResources(sor_lst_cms, "sor_lst_cms");
            // 
            // sor_lst_cms_opendir
            // 
            sor_lst_cms_opendir.Name = "sor_lst_cms_opendir";
            resources.ApplyResources(sor_lst_cms_opendir, "sor_lst_cms_opendir");
            sor_lst_cms_opendir.Click += OpenNode;
            // 
            // sor_lst_cms_openfile
            // 
            sor_lst_cms_openfile.Name = "sor_lst_cms_openfile";
            resources.ApplyResources(sor_lst_cms_openfile, "sor_lst_cms_openfile");
            sor_lst_cms_openfile.Click += OpenFile;
            // 
            // sor_lst_il
            // 
            sor_lst_il.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(sor_lst_il, "sor_lst_il");
            sor_lst_il.TransparentColor = Color.White;
            // 
            // lst_scnobjects
            // 
            lst_scnobjects.AutoArrange = false;
            lst_scnobjects.BorderStyle = BorderStyle.None;
            lst_scnobjects.Columns.AddRange(new[] {
            lst_scnobjects_name,
            lst_scnobjects_path,
            lst_scnobjects_type,
            lst_scnobjects_size,
            lst_scnobjects_date});
            lst_scnobjects.ContextMenuStrip = sor_lst_cms;
            resources.ApplyResources(lst_scnobjects, "lst_scnobjects");
            lst_scnobjects.FullRowSelect = true;
            lst_scnobjects.HideSelection = false;
            lst_scnobjects.MultiSelect = false;
            lst_scnobjects.Name = "lst_scnobjects";
            lst_scnobjects.SmallImageList = sor_lst_il;
            lst_scnobjects.UseCompatibleStateImageBehavior = false;
            lst_scnobjects.View = View.Details;
            lst_scnobjects.VirtualMode = true;
            lst_scnobjects.SortDirectionChange += delegate(object sender, SortDirectionChangeEventArgs args)
            {
                var tag = lst_scnobjects.Columns[args.Column].Tag.ToString();
                Comparison<DataUnit> comp = null;
                if (tag == "Name")
                {
                    comp = args.SortOrder == SortOrder.Ascending
                               ? (Comparison<DataUnit>) ((a, b) => a.Name.CompareTo(b.Name))
                               : ((a, b) => b.Name.CompareTo(a.Name));
                }
                else if (tag == "Path")
                {
                    comp = args.SortOrder == SortOrder.Ascending
                               ? (Comparison<DataUnit>) ((a, b) => a.Parent().Path().CompareTo(b.Parent().Path()))
                               : ((a, b) => b.Parent().Path().CompareTo(a.Parent().Path()));
                }
                else if (tag == "Size")
                {
                    comp = args.SortOrder == SortOrder.Ascending
                               ? (a, b) => a.Size.CompareTo(b.Size)
                               : (Comparison<DataUnit>) ((a, b) => b.Size.CompareTo(a.Size));
                }
                else if (tag == "Type")
                {
                    comp = args.SortOrder == SortOrder.Ascending
                               ? (Comparison<DataUnit>) ((a, b) => a.Extension.CompareTo(b.Extension))
                               : ((a, b) => b.Extension.CompareTo(a.Extension));
                }
                else if (tag == "Date")
                {
                    comp = args.SortOrder == SortOrder.Ascending
                               ? (Comparison<DataUnit>) ((a, b) => a.ModificationTime.CompareTo(b.ModificationTime))
                               : ((a, b) => b.ModificationTime.CompareTo(a.ModificationTime));
                }
                currentAccumulator.Sort(comp);
                lst_scnobjects.Refresh();
            };
            lst_scnobjects.RetrieveVirtualItem += RetrieveVirtualItem;
            lst_scnobjects.MouseDoubleClick += OnDblClick;
            // 
            // lst_scnobjects_name
            // 
            lst_scnobjects_name.Name = "lst_scnobjects_name";
            lst_scnobjects_name.Tag = "Name";
            resources.ApplyResources(lst_scnobjects_name, "lst_scnobjects_name");
            // 
            // lst_scnobjects_path
            // 
            lst_scnobjects_path.Name = "lst_scnobjects_path";
            lst_scnobjects_path.Tag = "Path";
            resources.ApplyResources(lst_scnobjects_path, "lst_scnobjects_path");
            // 
            // lst_scnobjects_type
            // 
            lst_scnobjects_type.Name = "lst_scnobjects_type";
            lst_scnobjects_type.Tag = "Type";
            resources.ApplyResources(lst_scnobjects_type, "lst_scnobjects_type");
            // 
            // lst_scnobjects_size
            // 
            lst_scnobjects_size.Name = "lst_scnobjects_size";
            lst_scnobjects_size.Tag = "Size";
            resources.ApplyResources(lst_scnobjects_size, "lst_scnobjects_size");
            // 
            // lst_scnobjects_date
            // 
            lst_scnobjects_date.Name = "lst_scnobjects_date";
            lst_scnobjects_date.Tag = "Date";
            resources.ApplyResources(lst_scnobjects_date, "lst_scnobjects_date");
            // 
            // sor_btn_close
            // 
            resources.ApplyResources(sor_btn_close, "sor_btn_close");
            sor_btn_close.DialogResult = DialogResult.OK;
            sor_btn_close.Name = "sor_btn_close";
            sor_btn_close.UseVisualStyleBackColor = true;
            // 
            // lst_scnaccumulators
            // 
            lst_scnaccumulators.DrawMode = DrawMode.OwnerDrawFixed;
            lst_scnaccumulators.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(lst_scnaccumulators, "lst_scnaccumulators");
            lst_scnaccumulators.FormattingEnabled = true;
            lst_scnaccumulators.ImageList = null;
            lst_scnaccumulators.Name = "lst_scnaccumulators";
            lst_scnaccumulators.SelectedIndexChanged += delegate(object sender, EventArgs args)
            {
                var sel = ((PictureComboBoxItem) lst_scnaccumulators.SelectedItem).Item.ToString();
                var c = Array.Find(accumulators, a => a.DisplayName == sel);

                if (c == null)
                    throw new ArgumentException(string.Format("Can't find accumulator with display name= {0}", sel));

                currentAccumulator = c;
                using (new LayoutUpdater(lst_scnobjects))
                {
                    // A virtual list holds no items to clear: its size alone sets the rows.
                    lst_scnobjects.SetVirtualListSize(currentAccumulator.FilesCount);
                    lst_scnobjects.Refresh();
                }
            };
            // 
            // sor_lst_scnobjects_host
            // 
            resources.ApplyResources(sor_lst_scnobjects_host, "sor_lst_scnobjects_host");
            sor_lst_scnobjects_host.BackColor = Color.Silver;
            sor_lst_scnobjects_host.Controls.Add(lst_scnobjects);
            sor_lst_scnobjects_host.Name = "sor_lst_scnobjects_host";
            // 
            // FrmSmartScannerResults
            // 
            AcceptButton = sor_btn_close;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(sor_lst_scnobjects_host);
            Controls.Add(lbl_backupsettingname);
            Controls.Add(sor_btn_close);
            Controls.Add(lst_scnaccumulators);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmSmartScannerResults";
            ShowInTaskbar = false;
            Load += delegate
                        {
                            foreach (var a in accumulators)
                            {
                                if (!a.Enabled) continue;

                                var imageIndex = lst_scnaccumulators.ImageList != null
                                                     ? lst_scnaccumulators.ImageList.Images.IndexOfKey(a.Name)
                                                     : -1;
                                lst_scnaccumulators.Items.Add(new PictureComboBoxItem(a.DisplayName, imageIndex));
                                lst_scnaccumulators.SelectedIndex = 0;
                            }
                        };
            sor_lst_cms.ResumeLayout(false);
            sor_lst_scnobjects_host.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
