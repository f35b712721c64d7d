/*
 * A WinForms user control that lists local-backup scheduled tasks and lets the user create, edit,
 * run or delete them. LoadData fills the list from TaskService.GetTasksLocalBackup and stores each
 * Task in its item's Tag, and every handler reads the task back from the first selected item. New
 * and edit requests are not carried out here: they are raised through PressButton with a
 * TypeButton and a task, which is null for New. Run and delete act on the tasks directly after a
 * confirmation box. Button states are recomputed from the list after each load, selection change
 * or delete-all.
 */
namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
    #region using

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using VALSAFEN.Integration.Scheduler2.TaskTimes;
    using DorbeVex.Client.Library.UI;
    using DorbeVex.Common;
    using VALSAFEN.Integration.Scheduler2;
    using DorbeVex.Client.Library.TaskSheduler;
    using Task = Microsoft.Win32.TaskScheduler.Task;
    using ExecAction = Microsoft.Win32.TaskScheduler.ExecAction;

    #endregion

    internal class ScheduleSet : UserControl
    {
        #region Fields and Auto-Properties
        /// <summary>
        /// Backing delegate for PressButton, written only by the add/remove accessors and read by
        /// OnPressButton.
        /// </summary>
        private ButtonEventHandler pressButton;

        private ColumnHeader colBackupSetName;
        private UI.Controls.ColorButton btnNew;
        private UI.Controls.ColorButton btnEdit;
        private UI.Controls.ColorButton btnDelete;
        private Container components;
        private UI.Controls.ColorButton btnRunNow;
        private PictureBox pcbBackground;
        private ContextMenu ctmEdit;

        private ContextMenu ctmDelete;

        private MenuItem mnuEditSceduleTime;
        private MenuItem mnuEditFileSet;
        private MenuItem mnuDeleteSelected;
        private MenuItem mnuDeleteAll;
        private ListView ltvBackupSets;

        /// <summary>
        /// Event payload naming the requested action and the task it applies to.
        /// </summary>
        public class ButtonEventArgs : EventArgs
        {
            #region Fields and Auto-Properties

            private readonly Task _scheduler;
            private readonly TypeButton _typeButtom;

            public ButtonEventArgs(TypeButton typeButtom, Task scheduler)
            {
                this._typeButtom = typeButtom;
                this._scheduler = scheduler;
            }

            public TypeButton TypeExit { get { return this._typeButtom; } }
            public Task Schedule { get { return this._scheduler; } }
            #endregion
        }
        #endregion

        #region Public

        #region events

        public delegate void ButtonEventHandler(Object sender, ButtonEventArgs args);

        public event ButtonEventHandler PressButton
        {
            add
            {
                ButtonEventHandler ph;

                // Compare-and-swap loop: it reads the current delegate, builds the combined one,
                // and retries if another thread replaced the field in between, so concurrent
                // subscriptions are not lost.
                do
                    ph = this.pressButton;
                while (ph != System.Threading.Interlocked.CompareExchange(ref this.pressButton, (ButtonEventHandler)Delegate.Combine(ph, value), ph));
            }

            remove
            {
                ButtonEventHandler ph;
                // Same retry pattern with Delegate.Remove; removing the last handler leaves the
                // field null.
                do
                    ph = this.pressButton;
                while (ph != System.Threading.Interlocked.CompareExchange(ref this.pressButton, (ButtonEventHandler)Delegate.Remove(ph, value), ph));
            }
        }

        #endregion

        /// <summary>
        /// Actions delegated to the PressButton subscriber; run and delete are handled inside the
        /// control and have no entry.
        /// </summary>
        public enum TypeButton
        {
            New,
            EditSchedule,
            EditFileSet
        }

        #endregion

        #region Private
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ScheduleSet));
            this.ltvBackupSets = new System.Windows.Forms.ListView();
            this.colBackupSetName = new System.Windows.Forms.ColumnHeader();
            this.btnNew = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.btnEdit = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.btnDelete = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.btnRunNow = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.pcbBackground = new System.Windows.Forms.PictureBox();
            this.ctmEdit = new System.Windows.Forms.ContextMenu();
            this.mnuEditSceduleTime = new System.Windows.Forms.MenuItem();
            this.mnuEditFileSet = new System.Windows.Forms.MenuItem();
            this.ctmDelete = new System.Windows.Forms.ContextMenu();
            this.mnuDeleteSelected = new System.Windows.Forms.MenuItem();
            this.mnuDeleteAll = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            //
            // ltvBackupSets
            //
            this.ltvBackupSets.AccessibleDescription = resources.GetString("ltvBackupSets.AccessibleDescription");
            this.ltvBackupSets.AccessibleName = resources.GetString("ltvBackupSets.AccessibleName");
            this.ltvBackupSets.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("ltvBackupSets.Alignment")));
            this.ltvBackupSets.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ltvBackupSets.Anchor")));
            this.ltvBackupSets.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ltvBackupSets.BackgroundImage")));
            this.ltvBackupSets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {this.colBackupSetName});
            this.ltvBackupSets.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ltvBackupSets.Dock")));
            this.ltvBackupSets.Enabled = ((bool)(resources.GetObject("ltvBackupSets.Enabled")));
            this.ltvBackupSets.Font = ((System.Drawing.Font)(resources.GetObject("ltvBackupSets.Font")));
            this.ltvBackupSets.FullRowSelect = true;
            this.ltvBackupSets.GridLines = true;
            this.ltvBackupSets.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ltvBackupSets.HideSelection = false;
            this.ltvBackupSets.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ltvBackupSets.ImeMode")));
            this.ltvBackupSets.LabelWrap = ((bool)(resources.GetObject("ltvBackupSets.LabelWrap")));
            this.ltvBackupSets.Location = ((System.Drawing.Point)(resources.GetObject("ltvBackupSets.Location")));
            this.ltvBackupSets.MultiSelect = false;
            this.ltvBackupSets.Name = "ltvBackupSets";
            this.ltvBackupSets.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ltvBackupSets.RightToLeft")));
            this.ltvBackupSets.Size = ((System.Drawing.Size)(resources.GetObject("ltvBackupSets.Size")));
            this.ltvBackupSets.TabIndex = ((int)(resources.GetObject("ltvBackupSets.TabIndex")));
            this.ltvBackupSets.Text = resources.GetString("ltvBackupSets.Text");
            this.ltvBackupSets.View = System.Windows.Forms.View.Details;
            this.ltvBackupSets.Visible = ((bool)(resources.GetObject("ltvBackupSets.Visible")));
            this.ltvBackupSets.Resize += new System.EventHandler(this.ltvBackupSets_Resize);
            this.ltvBackupSets.BindingContextChanged += new System.EventHandler(this.ltvBackupSets_BindingContextChanged);
            this.ltvBackupSets.SelectedIndexChanged += new System.EventHandler(this.ltvBackupSets_SelectedIndexChanged);
            //
            // colBackupSetName
            //
            this.colBackupSetName.Text = resources.GetString("colBackupSetName.Text");
            this.colBackupSetName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("colBackupSetName.TextAlign")));
            this.colBackupSetName.Width = ((int)(resources.GetObject("colBackupSetName.Width")));
            //
            // btnNew
            //
            this.btnNew.AccessibleDescription = resources.GetString("btnNew.AccessibleDescription");
            this.btnNew.AccessibleName = resources.GetString("btnNew.AccessibleName");
            this.btnNew.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnNew.Anchor")));
            this.btnNew.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnNew.Dock")));
            this.btnNew.Enabled = ((bool)(resources.GetObject("btnNew.Enabled")));
            this.btnNew.Font = ((System.Drawing.Font)(resources.GetObject("btnNew.Font")));
            this.btnNew.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnNew.ImeMode")));
            this.btnNew.Location = ((System.Drawing.Point)(resources.GetObject("btnNew.Location")));
            this.btnNew.Name = "btnNew";
            this.btnNew.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnNew.RightToLeft")));
            this.btnNew.Size = ((System.Drawing.Size)(resources.GetObject("btnNew.Size")));
            this.btnNew.TabIndex = ((int)(resources.GetObject("btnNew.TabIndex")));
            this.btnNew.Text = resources.GetString("btnNew.Text");
            this.btnNew.Visible = ((bool)(resources.GetObject("btnNew.Visible")));
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            //
            // btnEdit
            //
            this.btnEdit.AccessibleDescription = resources.GetString("btnEdit.AccessibleDescription");
            this.btnEdit.AccessibleName = resources.GetString("btnEdit.AccessibleName");
            this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnEdit.Anchor")));
            this.btnEdit.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnEdit.Dock")));
            this.btnEdit.Enabled = ((bool)(resources.GetObject("btnEdit.Enabled")));
            this.btnEdit.Font = ((System.Drawing.Font)(resources.GetObject("btnEdit.Font")));
            this.btnEdit.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnEdit.ImeMode")));
            this.btnEdit.Location = ((System.Drawing.Point)(resources.GetObject("btnEdit.Location")));
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnEdit.RightToLeft")));
            this.btnEdit.Size = ((System.Drawing.Size)(resources.GetObject("btnEdit.Size")));
            this.btnEdit.TabIndex = ((int)(resources.GetObject("btnEdit.TabIndex")));
            this.btnEdit.Text = resources.GetString("btnEdit.Text");
            this.btnEdit.Visible = ((bool)(resources.GetObject("btnEdit.Visible")));
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            this.btnEdit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnEdit_MouseDown);
            //
            // btnDelete
            //
            this.btnDelete.AccessibleDescription = resources.GetString("btnDelete.AccessibleDescription");
            this.btnDelete.AccessibleName = resources.GetString("btnDelete.AccessibleName");
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnDelete.Anchor")));
            this.btnDelete.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnDelete.Dock")));
            this.btnDelete.Enabled = ((bool)(resources.GetObject("btnDelete.Enabled")));
            this.btnDelete.Font = ((System.Drawing.Font)(resources.GetObject("btnDelete.Font")));
            this.btnDelete.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnDelete.ImeMode")));
            this.btnDelete.Location = ((System.Drawing.Point)(resources.GetObject("btnDelete.Location")));
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnDelete.RightToLeft")));
            this.btnDelete.Size = ((System.Drawing.Size)(resources.GetObject("btnDelete.Size")));
            this.btnDelete.TabIndex = ((int)(resources.GetObject("btnDelete.TabIndex")));
            this.btnDelete.Text = resources.GetString("btnDelete.Text");
            this.btnDelete.Visible = ((bool)(resources.GetObject("btnDelete.Visible")));
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            this.btnDelete.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnDelete_MouseDown);
            //
            // btnRunNow
            //
            this.btnRunNow.AccessibleDescription = resources.GetString("btnRunNow.AccessibleDescription");
            this.btnRunNow.AccessibleName = resources.GetString("btnRunNow.AccessibleName");
            this.btnRunNow.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnRunNow.Anchor")));
            this.btnRunNow.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnRunNow.Dock")));
            this.btnRunNow.Enabled = ((bool)(resources.GetObject("btnRunNow.Enabled")));
            this.btnRunNow.Font = ((System.Drawing.Font)(resources.GetObject("btnRunNow.Font")));
            this.btnRunNow.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnRunNow.ImeMode")));
            this.btnRunNow.Location = ((System.Drawing.Point)(resources.GetObject("btnRunNow.Location")));
            this.btnRunNow.Name = "btnRunNow";
            this.btnRunNow.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnRunNow.RightToLeft")));
            this.btnRunNow.Size = ((System.Drawing.Size)(resources.GetObject("btnRunNow.Size")));
            this.btnRunNow.TabIndex = ((int)(resources.GetObject("btnRunNow.TabIndex")));
            this.btnRunNow.Text = resources.GetString("btnRunNow.Text");
            this.btnRunNow.Visible = ((bool)(resources.GetObject("btnRunNow.Visible")));
            this.btnRunNow.Click += new System.EventHandler(this.btnRunNow_Click);
            //
            // pcbBackground
            //
            this.pcbBackground.AccessibleDescription = resources.GetString("pcbBackground.AccessibleDescription");
            this.pcbBackground.AccessibleName = resources.GetString("pcbBackground.AccessibleName");
            this.pcbBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pcbBackground.Anchor")));
            this.pcbBackground.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pcbBackground.BackgroundImage")));
            this.pcbBackground.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pcbBackground.Dock")));
            this.pcbBackground.Enabled = ((bool)(resources.GetObject("pcbBackground.Enabled")));
            this.pcbBackground.Font = ((System.Drawing.Font)(resources.GetObject("pcbBackground.Font")));
            this.pcbBackground.Image = ((System.Drawing.Image)(resources.GetObject("pcbBackground.Image")));
            this.pcbBackground.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pcbBackground.ImeMode")));
            this.pcbBackground.Location = ((System.Drawing.Point)(resources.GetObject("pcbBackground.Location")));
            this.pcbBackground.Name = "pcbBackground";
            this.pcbBackground.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pcbBackground.RightToLeft")));
            this.pcbBackground.Size = ((System.Drawing.Size)(resources.GetObject("pcbBackground.Size")));
            this.pcbBackground.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pcbBackground.SizeMode")));
            this.pcbBackground.TabIndex = ((int)(resources.GetObject("pcbBackground.TabIndex")));
            this.pcbBackground.TabStop = false;
            this.pcbBackground.Text = resources.GetString("pcbBackground.Text");
            this.pcbBackground.Visible = ((bool)(resources.GetObject("pcbBackground.Visible")));
            //
            // ctmEdit
            //
            this.ctmEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                    this.mnuEditSceduleTime,
                                                                                    this.mnuEditFileSet});
            this.ctmEdit.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ctmEdit.RightToLeft")));
            //
            // mnuEditSceduleTime
            //
            this.mnuEditSceduleTime.Enabled = ((bool)(resources.GetObject("mnuEditSceduleTime.Enabled")));
            this.mnuEditSceduleTime.Index = 0;
            this.mnuEditSceduleTime.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuEditSceduleTime.Shortcut")));
            this.mnuEditSceduleTime.ShowShortcut = ((bool)(resources.GetObject("mnuEditSceduleTime.ShowShortcut")));
            this.mnuEditSceduleTime.Text = resources.GetString("mnuEditSceduleTime.Text");
            this.mnuEditSceduleTime.Visible = ((bool)(resources.GetObject("mnuEditSceduleTime.Visible")));
            this.mnuEditSceduleTime.Click += new System.EventHandler(this.mnuEditSceduleTime_Click);
            //
            // mnuEditFileSet
            //
            this.mnuEditFileSet.Enabled = ((bool)(resources.GetObject("mnuEditFileSet.Enabled")));
            this.mnuEditFileSet.Index = 1;
            this.mnuEditFileSet.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuEditFileSet.Shortcut")));
            this.mnuEditFileSet.ShowShortcut = ((bool)(resources.GetObject("mnuEditFileSet.ShowShortcut")));
            this.mnuEditFileSet.Text = resources.GetString("mnuEditFileSet.Text");
            this.mnuEditFileSet.Visible = ((bool)(resources.GetObject("mnuEditFileSet.Visible")));
            this.mnuEditFileSet.Click += new System.EventHandler(this.mnuEditFileSet_Click);
            //
            // ctmDelete
            //
            this.ctmDelete.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.mnuDeleteSelected,
                                                                                      this.mnuDeleteAll});
            this.ctmDelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ctmDelete.RightToLeft")));
            //
            // mnuDeleteSelected
            //
            this.mnuDeleteSelected.Enabled = ((bool)(resources.GetObject("mnuDeleteSelected.Enabled")));
            this.mnuDeleteSelected.Index = 0;
            this.mnuDeleteSelected.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuDeleteSelected.Shortcut")));
            this.mnuDeleteSelected.ShowShortcut = ((bool)(resources.GetObject("mnuDeleteSelected.ShowShortcut")));
            this.mnuDeleteSelected.Text = resources.GetString("mnuDeleteSelected.Text");
            this.mnuDeleteSelected.Visible = ((bool)(resources.GetObject("mnuDeleteSelected.Visible")));
            this.mnuDeleteSelected.Click += new System.EventHandler(this.mnuDeleteSelected_Click);
            //
            // mnuDeleteAll
            //
            this.mnuDeleteAll.Enabled = ((bool)(resources.GetObject("mnuDeleteAll.Enabled")));
            this.mnuDeleteAll.Index = 1;
            this.mnuDeleteAll.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuDeleteAll.Shortcut")));
            this.mnuDeleteAll.ShowShortcut = ((bool)(resources.GetObject("mnuDeleteAll.ShowShortcut")));
            this.mnuDeleteAll.Text = resources.GetString("mnuDeleteAll.Text");
            this.mnuDeleteAll.Visible = ((bool)(resources.GetObject("mnuDeleteAll.Visible")));
            this.mnuDeleteAll.Click += new System.EventHandler(this.mnuDeleteAll_Click);
            //
            // ScheduleSet
            //
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackColor = System.Drawing.Color.FromArgb(((int)(251)), ((int)(249)), ((int)(250)));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.ltvBackupSets);
            this.Controls.Add(this.btnRunNow);
            this.Controls.Add(this.pcbBackground);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "ScheduleSet";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public ScheduleSet()
        {
            // Must run first, since the image assignment and LoadData use the controls it creates.
            this.InitializeComponent();

            // Replaces the image that InitializeComponent loaded from the resource file.
            this.pcbBackground.Image = ImageResource.LocalBackupBackground;

            this.LoadData();
        }

        /// <summary>
        /// Can be called again to refresh; Clear runs first so repeated calls do not duplicate
        /// rows.
        /// </summary>
        public void LoadData()
        {
            this.ltvBackupSets.Items.Clear();

            ListViewItem listViewItem;

            foreach (Task task in TaskService.GetTasksLocalBackup())
            {
                listViewItem = new ListViewItem();
                listViewItem.Text = task.Name;
                listViewItem.Tag = task;

                this.ltvBackupSets.Items.Add(listViewItem);
            }

            this.btnDelete.Enabled = this.ltvBackupSets.Items.Count > 0;

            // Reapplies button states for the new list; after Clear nothing is selected, so Run
            // and Edit end up disabled.
            this.ltvBackupSets_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            this.OnPressButton(TypeButton.New, null);
        }

        /// <summary>
        /// Delete stays enabled while any item exists because Delete All needs no selection; only
        /// the Delete Selected entry and Run/Edit depend on a selection.
        /// </summary>
        private void ltvBackupSets_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isItemSelected = this.ltvBackupSets.SelectedItems.Count > 0;
            bool isItemPresent = this.ltvBackupSets.Items.Count > 0;

            this.btnRunNow.Enabled = isItemSelected;
            this.btnEdit.Enabled = isItemSelected;
            this.btnDelete.Enabled = isItemPresent;

            this.mnuDeleteSelected.Enabled = isItemSelected;
        }

        /// <summary>
        /// Reapplies the same button states when the list's binding context changes.
        /// </summary>
        private void ltvBackupSets_BindingContextChanged(object sender, EventArgs e)
        {
            this.ltvBackupSets_SelectedIndexChanged(sender, e);
        }

        private void btnRunNow_Click(object sender, EventArgs e)
        {
            // Guards the SelectedItems[0] access below.
            if (this.ltvBackupSets.Items.Count == 0 || this.ltvBackupSets.SelectedItems.Count == 0)
            {
                return;
            }

            Task scheduler = (Task)this.ltvBackupSets.SelectedItems[0].Tag;

            string cmdName;
            string cmdParams;
            // The cast requires the task's first action to be an ExecAction and throws otherwise.
            LocalBackupWizard.ParseSchedulerArguments(((ExecAction)scheduler.Definition.Actions[0]).Arguments, out cmdName, out cmdParams);
            DialogResult result = ElriVia.Show(this, string.Format(Resources.MB_SceduleSet_RunTask, scheduler.Name), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result != DialogResult.OK)
            {
                return;
            }

            // Starts the task at once, regardless of its triggers.
            scheduler.Run();
        }

        /// <summary>
        /// Sender is always this control; nothing happens when no handler is subscribed.
        /// </summary>
        protected void OnPressButton(TypeButton typeButtom, Task scheduler)
        {
            if (this.pressButton != null)
            {
                this.pressButton(this, new ButtonEventArgs(typeButtom, scheduler));
            }
        }

        private void ltvBackupSets_Resize(object sender, EventArgs e)
        {
            // Keeps the single column filling the list, for example a 300-pixel list gives a
            // 291-pixel column.
            this.colBackupSetName.Width = this.ltvBackupSets.Width - 9;
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            this.ShowEditMenu();
        }

        private void btnEdit_MouseDown(object sender, MouseEventArgs e)
        {
            this.ShowEditMenu();
        }

        /// <summary>
        /// The menu is placed at the button's bottom-left corner in this control's coordinates, so
        /// it drops down under the button; both Click and MouseDown open it.
        /// </summary>
        private void ShowEditMenu()
        {
            this.ctmEdit.Show(this, new Point(this.btnEdit.Left, this.btnEdit.Bottom));
        }

        private void btnDelete_MouseDown(object sender, MouseEventArgs e)
        {
            ShowDeleteMenu();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            this.ShowDeleteMenu();
        }

        private void ShowDeleteMenu()
        {
            this.ctmDelete.Show(this, new Point(this.btnDelete.Left, this.btnDelete.Bottom));
        }

        private void mnuDeleteSelected_Click(object sender, EventArgs e)
        {
            if (this.ltvBackupSets.Items.Count == 0 || this.ltvBackupSets.SelectedItems.Count == 0)
            {
                return;
            }

            Task task = (Task)this.ltvBackupSets.SelectedItems[0].Tag;

            DialogResult result = ElriVia.Show(this, string.Format(Resources.MB_ScheduleSet_WantDeleteBackup, task.Name), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

            if (result == DialogResult.OK)
            {
                // The task is deleted by name, then only its row is removed locally instead of
                // reloading the whole list.
                new Scheduler().DeleteTask(task.Name);
                this.ltvBackupSets.Items.Remove(this.ltvBackupSets.SelectedItems[0]);

                // Once the last row is gone, Delete is disabled so an empty list offers no delete
                // menu.
                this.btnDelete.Enabled = this.ltvBackupSets.Items.Count > 0;
            }
        }

        private void mnuDeleteAll_Click(object sender, EventArgs e)
        {
            if (this.ltvBackupSets.Items.Count == 0)
            {
                return;
            }

            // This box uses Yes/No, unlike the OK/Cancel boxes elsewhere, so the check below
            // compares against Yes.
            DialogResult result = ElriVia.Show(this, Resources.MB_ScheduleSet_DeleteAllTasks, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

            if (result != DialogResult.Yes)
            {
                return;
            }

            // Deletes by creator through the Scheduler rather than by the names shown in the list.
            new Scheduler().DeleteAllTasksFor(Scheduler.LocalTasksCreator);

            this.ltvBackupSets.Items.Clear();

            // Recomputes states for the now empty list, disabling Run, Edit and Delete.
            this.ltvBackupSets_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void mnuEditSceduleTime_Click(object sender, EventArgs e)
        {
            if (this.ltvBackupSets.Items.Count == 0 || this.ltvBackupSets.SelectedItems.Count == 0)
            {
                return;
            }

            // The subscriber receives the selected task to change its schedule.
            Task task = (Task)this.ltvBackupSets.SelectedItems[0].Tag;
            this.OnPressButton(TypeButton.EditSchedule, task);
        }

        private void mnuEditFileSet_Click(object sender, EventArgs e)
        {
            if (this.ltvBackupSets.Items.Count == 0 || this.ltvBackupSets.SelectedItems.Count == 0)
            {
                return;
            }

            // The subscriber receives the selected task to change its file set.
            Task schedule = (Task)this.ltvBackupSets.SelectedItems[0].Tag;
            this.OnPressButton(TypeButton.EditFileSet, schedule);
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            // Propagates the color to the four buttons; the list keeps its own color.
            set
            {
                base.ForeColor = value;
                this.btnDelete.ForeColor = value;
                this.btnEdit.ForeColor = value;
                this.btnNew.ForeColor = value;
                this.btnRunNow.ForeColor = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
