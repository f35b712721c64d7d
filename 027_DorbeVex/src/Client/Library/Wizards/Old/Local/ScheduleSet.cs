/*
 * A user control that lists local backup tasks from the Scheduler and lets the user run, delete or
 * edit them. LoadData fills the list and keeps each Task in its item's Tag. The run and delete
 * handlers read the Task back from the selected item's Tag. New and the edit menu items do no work
 * themselves: they raise PressButton with a TypeButton and the selected Task, so the hosting
 * wizard decides what to show. Button and menu enabled states are recomputed through
 * ltvBackupSets_SelectedIndexChanged after each change to the list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Client.Library.TaskSheduler;

namespace DorbeVex.Client.Library.Wizards.Old.Local
{
	internal class ScheduleSet : UserControl
	{
		public delegate void ButtonEventHandler(object sender, ButtonEventArgs args);

	    public ScheduleSet()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Tasks are loaded as soon as the control is constructed, after the designer has
			// created the list and buttons.
			LoadData();
		}

        /// <summary>
        /// A new fore color is copied onto the four action buttons.
        /// </summary>
        public override System.Drawing.Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                btnDelete.ForeColor = value;
                btnEdit.ForeColor = value;
                btnNew.ForeColor = value;
                btnRunNow.ForeColor = value;
            }
        }

		#region Events
		/// <summary>
		/// Raised by OnPressButton. Its args carry the button type and the task, which is null for
		/// New.
		/// </summary>
		public event ButtonEventHandler PressButton;
		#endregion
		#region public

		public void LoadData()
		{
			ltvBackupSets.Items.Clear();
		    // A Scheduler is opened only for the read and disposed straight after.
		    using (Scheduler sh = new Scheduler())
			{		
				foreach (DorbeVex.Integration.Scheduler.Task scheduler in sh.GetLocalBackupTasks())
				{
					ListViewItem lv;
					lv = new ListViewItem();
					lv.Text = scheduler.Name;
					// The Task object rides in Tag so the handlers can reach it without another
					// query.
					lv.Tag = scheduler;
					ltvBackupSets.Items.Add(lv);
				}
			}
			btnDelete.Enabled = ltvBackupSets.Items.Count > 0;
			// Called directly so buttons match the new contents, even though reloading does not
			// change the selection.
			ltvBackupSets_SelectedIndexChanged(this, EventArgs.Empty);
		}

		#endregion
		#region Events Handler

		private void btnNew_Click(object sender, EventArgs e)
		{
			OnPressButton(TypeButton.New, null);
		}

		private void ltvBackupSets_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Run, Edit and Delete Selected need a selection. The Delete button only needs a
			// non-empty list, because its menu also offers Delete All.
			bool itemSelected = ltvBackupSets.SelectedItems.Count > 0;
			bool itemsExists = ltvBackupSets.Items.Count > 0;
			btnRunNow.Enabled = itemSelected;
			btnEdit.Enabled = itemSelected;
			btnDelete.Enabled = itemsExists;
			mnuDeleteSelected.Enabled = itemSelected;
		}

		private void ltvBackupSets_BindingContextChanged(object sender, EventArgs e)
		{
            ltvBackupSets_SelectedIndexChanged(sender, e);
		}

		private void btnRunNow_Click(object sender, EventArgs e)
		{
			if(ltvBackupSets.Items.Count == 0 || ltvBackupSets.SelectedItems.Count == 0)
				return;

			// MultiSelect is off, so the first selected item is the only one.
			DorbeVex.Integration.Scheduler.Task scheduler = (DorbeVex.Integration.Scheduler.Task)ltvBackupSets.SelectedItems[0].Tag;
		    string formatedPath;
		    string contPassword;
            LocalBackupWizard.ParseSchedulerArguments(scheduler.Parameters, out formatedPath, out contPassword);
            if (MessageBox.Show(this, string.Format(Common.Resources.MB_LocalBackupContainer_RunBackup, scheduler.Name),
					"Run Now", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				return;

			// Runs only after the user confirms with OK.
			scheduler.Run();
		}

		protected void OnPressButton(TypeButton typeButtom, DorbeVex.Integration.Scheduler.Task scheduler)
		{
			// With no subscribers, the press is silently ignored.
			if(PressButton != null)
				PressButton(this, new ButtonEventArgs(typeButtom, scheduler));

		}

		private void ltvBackupSets_Resize(object sender, EventArgs e)
		{
			this.colBackupSetName.Width = ltvBackupSets.Width - 9;		
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			this.ShowEditMenu();
		}

		private void btnEdit_MouseDown(object sender, MouseEventArgs e)
		{
			this.ShowEditMenu();		
		}

		private void ShowEditMenu()
		{
			// The menu opens under the button's lower-left corner, in this control's coordinates.
			ctmEdit.Show(this, new System.Drawing.Point(btnEdit.Left, btnEdit.Bottom));			
		}

		private void btnDelete_MouseDown(object sender, MouseEventArgs e)
		{
			ShowDeleteMenu();		
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			ShowDeleteMenu();		
		}

		private void ShowDeleteMenu()
		{
			ctmDelete.Show(this, new System.Drawing.Point(btnDelete.Left, btnDelete.Bottom));			
		}

		private void mnuDeleteSelected_Click(object sender, System.EventArgs e)
		{
			if(ltvBackupSets.Items.Count == 0 || ltvBackupSets.SelectedItems.Count == 0)
				return;

			DorbeVex.Integration.Scheduler.Task scheduler = (DorbeVex.Integration.Scheduler.Task)ltvBackupSets.SelectedItems[0].Tag;

			DialogResult res = MessageBox.Show(this,
				string.Format("Are you sure you want to delete {0}?",scheduler.Name), "Delete?", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

			if (res == DialogResult.OK)
			{
			    using (Scheduler sh = new Scheduler())
			    {
			        // The task is deleted from the scheduler by name before the list item is
			        // removed. If the delete throws, the item stays in the list.
			        sh.DeleteTask(scheduler.Name);
			    }
			    ltvBackupSets.Items.Remove(ltvBackupSets.SelectedItems[0]);

				btnDelete.Enabled = ltvBackupSets.Items.Count > 0;
			}
		}

		private void mnuDeleteAll_Click(object sender, System.EventArgs e)
		{
			if (ltvBackupSets.Items.Count == 0)
				return;
		
			DialogResult res = MessageBox.Show(this, "Delete all?", "Delete", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

			if (res != DialogResult.Yes)
				return;

		    using (Scheduler sh = new Scheduler())
		    {
                // Removes every task for the local creator in one call rather than one by one from
                // the list.
                sh.DeleteAllTasksFor(Scheduler.LocalTasksCreator);
		    }
		    ltvBackupSets.Items.Clear();
			
			// Refreshes the buttons now that the list is empty.
			ltvBackupSets_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void mnuEditSceduleTime_Click(object sender, System.EventArgs e)
		{
			if(ltvBackupSets.Items.Count == 0 || ltvBackupSets.SelectedItems.Count == 0)
				return;

			DorbeVex.Integration.Scheduler.Task scheduler = (DorbeVex.Integration.Scheduler.Task)ltvBackupSets.SelectedItems[0].Tag;
			// Passes the selected task so the subscriber can open its schedule for editing.
			OnPressButton(TypeButton.EditSchedule, scheduler);		
		}

		private void mnuEditFileSet_Click(object sender, System.EventArgs e)
		{
			if(ltvBackupSets.Items.Count == 0 || ltvBackupSets.SelectedItems.Count == 0)
				return;
			
			DorbeVex.Integration.Scheduler.Task scheduler = (DorbeVex.Integration.Scheduler.Task)ltvBackupSets.SelectedItems[0].Tag;
			// Same as the schedule edit, but asks for the file set.
			OnPressButton(TypeButton.EditFileSet, scheduler);		
		}
		#endregion
		#region Custom Structs

		/// <summary>
		/// Tells PressButton subscribers which action was chosen.
		/// </summary>
		public enum TypeButton
		{
			New,
			EditSchedule,
			EditFileSet
		}
		/// <summary>
		/// Event handler args class
		/// </summary>
		public class ButtonEventArgs : EventArgs
		{
			/// <summary>
			/// Set once by the constructor. Schedule returns the task, which is null for
			/// TypeButton.New.
			/// </summary>
			private readonly DorbeVex.Integration.Scheduler.Task _scheduler;
			private readonly TypeButton _typeButtom;

			public ButtonEventArgs(TypeButton typeButtom, DorbeVex.Integration.Scheduler.Task scheduler)
			{
				_typeButtom = typeButtom;
				_scheduler = scheduler;
			}

			/// <summary>
			/// Returns the button type chosen by the user.
			/// </summary>
			public TypeButton TypeExit
			{
				get
				{
					return _typeButtom;
				}
			}

			public DorbeVex.Integration.Scheduler.Task Schedule
			{
				get
				{
					return _scheduler;
				}
			}
		}
		#endregion


	    #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Client.Library.Wizards.Old.Local.ScheduleSet));
		    this.ltvBackupSets = new System.Windows.Forms.ListView();
		    this.colBackupSetName = new System.Windows.Forms.ColumnHeader();
		    this.btnNew = new System.Windows.Forms.Button();
		    this.btnEdit = new System.Windows.Forms.Button();
		    this.btnDelete = new System.Windows.Forms.Button();
		    this.btnRunNow = new System.Windows.Forms.Button();
		    this.ctmEdit = new System.Windows.Forms.ContextMenu();
		    this.mnuEditSceduleTime = new System.Windows.Forms.MenuItem();
		    this.mnuEditFileSet = new System.Windows.Forms.MenuItem();
		    this.ctmDelete = new System.Windows.Forms.ContextMenu();
		    this.mnuDeleteSelected = new System.Windows.Forms.MenuItem();
		    this.mnuDeleteAll = new System.Windows.Forms.MenuItem();
		    this.panel1 = new System.Windows.Forms.Panel();
		    this.panel1.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // ltvBackupSets
		    // 
		    resources.ApplyResources(this.ltvBackupSets, "ltvBackupSets");
		    this.ltvBackupSets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colBackupSetName});
		    this.ltvBackupSets.FullRowSelect = true;
		    this.ltvBackupSets.GridLines = true;
		    this.ltvBackupSets.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
		    this.ltvBackupSets.HideSelection = false;
		    this.ltvBackupSets.MultiSelect = false;
		    this.ltvBackupSets.Name = "ltvBackupSets";
		    this.ltvBackupSets.UseCompatibleStateImageBehavior = false;
		    this.ltvBackupSets.View = System.Windows.Forms.View.Details;
		    this.ltvBackupSets.SelectedIndexChanged += new System.EventHandler(this.ltvBackupSets_SelectedIndexChanged);
		    this.ltvBackupSets.BindingContextChanged += new System.EventHandler(this.ltvBackupSets_BindingContextChanged);
		    this.ltvBackupSets.Resize += new System.EventHandler(this.ltvBackupSets_Resize);
		    // 
		    // colBackupSetName
		    // 
		    resources.ApplyResources(this.colBackupSetName, "colBackupSetName");
		    // 
		    // btnNew
		    // 
		    resources.ApplyResources(this.btnNew, "btnNew");
		    this.btnNew.Name = "btnNew";
		    this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
		    // 
		    // btnEdit
		    // 
		    resources.ApplyResources(this.btnEdit, "btnEdit");
		    this.btnEdit.Name = "btnEdit";
		    this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
		    this.btnEdit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnEdit_MouseDown);
		    // 
		    // btnDelete
		    // 
		    resources.ApplyResources(this.btnDelete, "btnDelete");
		    this.btnDelete.Name = "btnDelete";
		    this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
		    this.btnDelete.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnDelete_MouseDown);
		    // 
		    // btnRunNow
		    // 
		    resources.ApplyResources(this.btnRunNow, "btnRunNow");
		    this.btnRunNow.Name = "btnRunNow";
		    this.btnRunNow.Click += new System.EventHandler(this.btnRunNow_Click);
		    // 
		    // ctmEdit
		    // 
		    this.ctmEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuEditSceduleTime,
            this.mnuEditFileSet});
		    // 
		    // mnuEditSceduleTime
		    // 
		    this.mnuEditSceduleTime.Index = 0;
		    resources.ApplyResources(this.mnuEditSceduleTime, "mnuEditSceduleTime");
		    this.mnuEditSceduleTime.Click += new System.EventHandler(this.mnuEditSceduleTime_Click);
		    // 
		    // mnuEditFileSet
		    // 
		    this.mnuEditFileSet.Index = 1;
		    resources.ApplyResources(this.mnuEditFileSet, "mnuEditFileSet");
		    this.mnuEditFileSet.Click += new System.EventHandler(this.mnuEditFileSet_Click);
		    // 
		    // ctmDelete
		    // 
		    this.ctmDelete.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuDeleteSelected,
            this.mnuDeleteAll});
		    // 
		    // mnuDeleteSelected
		    // 
		    resources.ApplyResources(this.mnuDeleteSelected, "mnuDeleteSelected");
		    this.mnuDeleteSelected.Index = 0;
		    this.mnuDeleteSelected.Click += new System.EventHandler(this.mnuDeleteSelected_Click);
		    // 
		    // mnuDeleteAll
		    // 
		    this.mnuDeleteAll.Index = 1;
		    resources.ApplyResources(this.mnuDeleteAll, "mnuDeleteAll");
		    this.mnuDeleteAll.Click += new System.EventHandler(this.mnuDeleteAll_Click);
		    // 
		    // panel1
		    // 
		    this.panel1.Controls.Add(this.btnNew);
		    this.panel1.Controls.Add(this.btnDelete);
		    this.panel1.Controls.Add(this.btnRunNow);
		    this.panel1.Controls.Add(this.btnEdit);
		    resources.ApplyResources(this.panel1, "panel1");
		    this.panel1.Name = "panel1";
		    // 
		    // ScheduleSet
		    // 
		    this.Controls.Add(this.ltvBackupSets);
		    this.Controls.Add(this.panel1);
		    resources.ApplyResources(this, "$this");
		    this.Name = "ScheduleSet";
		    this.panel1.ResumeLayout(false);
		    this.ResumeLayout(false);
		}
		#endregion

	    #region Variables Declaration

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components;
		private Button btnRunNow;
        private ContextMenu ctmEdit;
        private ContextMenu ctmDelete;
        private MenuItem mnuEditSceduleTime;
        private MenuItem mnuEditFileSet;
        private MenuItem mnuDeleteSelected;
        private MenuItem mnuDeleteAll;
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
		    // Only the designer's components container is disposed here. Child controls are
		    // disposed by the base class.
		    if (disposing && components != null)
		    {
		        components.Dispose();
		    }
		    base.Dispose(disposing);
		}

        private ColumnHeader colBackupSetName;
        private Button btnNew;
        private Button btnEdit;
        private Button btnDelete;
        private ListView ltvBackupSets;
        private Panel panel1;
	}
}
