/*
 * Summary page shown after a backup set is defined. LoadData writes a sentence describing the set
 * and its schedule, and decides whether the user may untick the immediate run. Afterwards the
 * caller reads GetResultType for the chosen next step (close, home page or schedule management)
 * and RunBackupNow for the check box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

using VALSAFEN.Core;
using VALSAFEN.Client.Core;

using DorbeVex.Client.Library.TaskSheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.LocalBackup;
using DorbeVex.Common;

namespace DorbeVex.LocalBackup
{
    public partial class BackupSummary : UserControl
    {
        public enum ResultType : int
        {
            CloseApplication = 0,
            GoToManageShedule,
            GoToHomePage
        };

        #region Construction


        public BackupSummary()
        {
            InitializeComponent();
        }
        #endregion Construction

        private string summaryFormat;

        #region Properties

        public ResultType GetResultType
        {
            // Checks the close and home radio buttons in turn. When neither is checked, the
            // schedule-management choice is returned without reading its button.
            get
            {
                if (radioButtonCloseApplication.Checked)
                    return ResultType.CloseApplication;

                if (radioButtonGoToHomePage.Checked)
                    return ResultType.GoToHomePage;

                return ResultType.GoToManageShedule;
            }
            set
            {
                // Stores index 0, 1 or 2 in SelectedRadio in the enum's declared order. A value
                // outside the three members throws NotSupportedException.
                switch (value)
                {
                    case ResultType.CloseApplication:
                        SelectedRadio = 0;
                        break;

                    case ResultType.GoToManageShedule:
                        SelectedRadio = 1;
                        break;

                    case ResultType.GoToHomePage:
                        SelectedRadio = 2;
                        break;

                    default:
                        throw new System.NotSupportedException();
                }
            }
        }

        protected int SelectedRadio { get; private set; }

        public bool AllowNotRunNow { get; set; }

         #endregion Properties

        public bool RunBackupNow
        {
            get { return checkBoxBackupNow.Checked; }
        }

        #region Public Methods

        /// <summary>
        /// folderList and fileList are '|'-separated and must not be null, because Split is called
        /// on them. isIncremental counts as incremental when above zero; e.g. isIncremental 1,
        /// backupName "Docs" and a schedule give "You have created incremental backup set called
        /// 'Docs'." followed by a line "Backup will run " plus the schedule's lowercased text.
        /// </summary>
        public void LoadData(string folderList, string fileList, int isIncremental, string backupName, TaskTimeBase scheduleTime)
        {
            List<String> foldersInBackup = new List<String>();
            List<String> filesInBackup = new List<String>();
            
            foreach (string folder in folderList.Split('|'))
                foldersInBackup.Add(folder);

            foreach (string file in fileList.Split('|'))
                filesInBackup.Add(file);

            bool incremental = isIncremental > 0;
            {
                // With no schedule, the box is forced checked and is then disabled below, so an
                // unscheduled set always reports RunBackupNow as true.
                if (scheduleTime == null)
                {
                    textBox1.Text = string.Format("You have created {0} backup set called '{1}'", 
                        (incremental ? "incremental": "full"), backupName);
                    checkBoxBackupNow.Checked = true;
                }
                else
                {
                    textBox1.Text = string.Format("You have created {0} backup set called '{1}'.\r\nBackup will run {2}.",
                        (incremental ? "incremental" : "full"),
                        backupName,
                        scheduleTime.ToString().ToLower());
                }
            }

            // The box is enabled only when a schedule exists. It then keeps its current state,
            // which the designer sets to checked.
            checkBoxBackupNow.Enabled = !(scheduleTime == null);
        }

        #endregion Public Methods
    }
}
