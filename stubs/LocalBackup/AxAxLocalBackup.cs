// Stands for AxLocalBackupLib.AxAxLocalBackup, the AxHost wrapper of the local-backup ActiveX
// control (LocalBackupLib OCX; not available here). A plain WinForms control with the members
// 027's local wizard calls: its pages (files to back up, backup set location; restore location),
// the three wizard buttons read and clicked through late binding, and the events it raises. Saving
// a file set writes the set file (its folders, one a line) and copies those folders into a folder
// named after the set beside it (LocalBackupSet), then reports the backup finished; the restore
// page copies a set's copy back into the folder it asks for (a set it cannot read: RestoreFinished
// with the error's HRESULT and message, and the page stays). Scheduled runs start the control's
// runner (LocalBackupRunner.exe, stubs/LocalBackup/Runner).
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using LocalBackupLib;

namespace AxLocalBackupLib
{
    public class AxAxLocalBackup : UserControl, ISupportInitialize
    {
        /// <summary>
        /// One of the control's wizard buttons, as its late-bound callers read it.
        /// </summary>
        public class WizardButton
        {
            private readonly Action click;

            public WizardButton(string captionString, Action click)
            {
                CaptionString = captionString;
                this.click = click;
            }

            public bool Visible { get; set; } = true;
            public bool Enable { get; set; } = true;
            public string CaptionString { get; set; }

            public void Click()
            {
                click();
            }
        }

        private readonly TextBox txtFolders = new TextBox { Name = "txtFolders", Dock = DockStyle.Top };
        private readonly TextBox txtBackupFile = new TextBox { Name = "txtBackupFile", Dock = DockStyle.Top };
        private readonly TextBox txtRestoreFile = new TextBox { Name = "txtRestoreFile", Dock = DockStyle.Top };
        private readonly TextBox txtRestoreFolder = new TextBox { Name = "txtRestoreFolder", Dock = DockStyle.Top };
        private readonly Label lblPage = new Label { Dock = DockStyle.Top };
        private readonly object[] buttons;
        private _WizardPageEnum page = _WizardPageEnum.WIZPAGE_NONE;

        public event _DAxLocalBackupEvents_DoShowScheduleEventHandler DoShowSchedule;
        public event EventHandler OnCancel;
        public event _DAxLocalBackupEvents_BackupFinishedEventHandler BackupFinished;
        public event _DAxLocalBackupEvents_BackupStartedEventHandler BackupStarted;
        public event _DAxLocalBackupEvents_RestoreFinishedEventHandler RestoreFinished;
        public event _DAxLocalBackupEvents_RestoreStartedEventHandler RestoreStarted;
        public event _DAxLocalBackupEvents_WizardPageChangedEventHandler WizardPageChanged;
        public event _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler WizardButtonStateChanged;
        public event _DAxLocalBackupEvents_ConfirmDialogEventHandler ConfirmDialog;
        public event _DAxLocalBackupEvents_WizardPageControlChangedEventHandler WizardPageControlChanged;
        public event EventHandler DoShowManageSchedule;

        public AxAxLocalBackup()
        {
            Controls.Add(txtRestoreFolder);
            Controls.Add(txtRestoreFile);
            Controls.Add(txtBackupFile);
            Controls.Add(txtFolders);
            Controls.Add(lblPage);
            buttons = new object[]
            {
                new WizardButton("Cancel", ClickCancel),
                new WizardButton("<< Back", ClickBack),
                new WizardButton("Next >>", ClickNext)
            };
            SetPage(_WizardPageEnum.WIZPAGE_NONE);
        }

        public AxHost.State OcxState { get; set; }

        /// <summary>
        /// The program the scheduled tasks start: the control's runner beside it.
        /// </summary>
        public string BackupRunner
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalBackupRunner.exe"); }
        }

        public object CurrentWizardButtons
        {
            get { return page == _WizardPageEnum.WIZPAGE_NONE ? null : buttons; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ShowBackupUI()
        {
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_FILESET);
        }

        public void ShowManagedBackupUI(string scheduleName)
        {
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_FILESET);
        }

        public void ShowAfterScheduleSettingUI(int page)
        {
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_LOCATION);
        }

        public void ShowAddModifyFileExclusionFilters()
        {
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_EXCLUDES);
        }

        public void ShowMiscBackupSettings()
        {
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_SETTINGS);
        }

        public void ShowRestoreUI()
        {
            SetPage(_WizardPageEnum.WIZPAGE_RESTORE_LOCATION);
        }

        public void ShowRestoreFileUI(string backupFileName)
        {
            txtRestoreFile.Text = backupFileName;
            SetPage(_WizardPageEnum.WIZPAGE_RESTORE_LOCATION);
        }

        /// <summary>
        /// Opens a saved set for editing: nonzero when the set file was read.
        /// </summary>
        public int CreateBackupFromTemplate(string fileName)
        {
            if (!File.Exists(fileName))
                return 0;
            txtFolders.Text = string.Join("|", File.ReadAllLines(fileName));
            txtBackupFile.Text = fileName;
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_FILESET);
            return 1;
        }

        public string GetFolderList()
        {
            return txtFolders.Text;
        }

        public string GetFilelist()
        {
            return string.Empty;
        }

        public int GetIsIncremental()
        {
            return 0;
        }

        public string GetBackupName()
        {
            return Path.GetFileNameWithoutExtension(txtBackupFile.Text);
        }

        public void SaveScheduledFileset()
        {
            string setFile = txtBackupFile.Text;
            string[] folders = txtFolders.Text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            OnBackupStarted(setFile);
            File.WriteAllLines(setFile, folders);
            LocalBackupSet.Backup(setFile, GetIsIncremental() > 0);
            SetPage(_WizardPageEnum.WIZPAGE_BACKUP_PROGRESS);
            BackupFinished?.Invoke(this, new _DAxLocalBackupEvents_BackupFinishedEvent(0, string.Empty, true));
        }

        public void Cancel()
        {
            page = _WizardPageEnum.WIZPAGE_NONE;
        }

        private void OnBackupStarted(string fileName)
        {
            BackupStarted?.Invoke(this, new _DAxLocalBackupEvents_BackupStartedEvent(fileName));
        }

        private void ClickCancel()
        {
            if (page == _WizardPageEnum.WIZPAGE_BACKUP_EXCLUDES || page == _WizardPageEnum.WIZPAGE_BACKUP_SETTINGS)
            {
                SetPage(_WizardPageEnum.WIZPAGE_BACKUP_LOCATION);
                return;
            }
            OnCancel?.Invoke(this, EventArgs.Empty);
        }

        private void ClickBack()
        {
            if (page == _WizardPageEnum.WIZPAGE_BACKUP_LOCATION)
                SetPage(_WizardPageEnum.WIZPAGE_BACKUP_FILESET);
        }

        private void ClickNext()
        {
            switch (page)
            {
                case _WizardPageEnum.WIZPAGE_BACKUP_FILESET:
                    SetPage(_WizardPageEnum.WIZPAGE_BACKUP_LOCATION);
                    break;
                case _WizardPageEnum.WIZPAGE_BACKUP_LOCATION:
                case _WizardPageEnum.WIZPAGE_BACKUP_EXCLUDES:
                case _WizardPageEnum.WIZPAGE_BACKUP_SETTINGS:
                    DoShowSchedule?.Invoke(this, new _DAxLocalBackupEvents_DoShowScheduleEvent(
                        string.Format("\"{0}\" \"{1}\"", GetIsIncremental() > 0 ? "incremental" : "full", txtBackupFile.Text)));
                    break;
                case _WizardPageEnum.WIZPAGE_RESTORE_LOCATION:
                    RestoreStarted?.Invoke(this, new _DAxLocalBackupEvents_RestoreStartedEvent(txtRestoreFile.Text));
                    try
                    {
                        LocalBackupSet.Restore(txtRestoreFile.Text, txtRestoreFolder.Text);
                    }
                    catch (IOException e)
                    {
                        // A set file (or copy) that is not there: the failure event, and the page stays.
                        RestoreFinished?.Invoke(this, new _DAxLocalBackupEvents_RestoreFinishedEvent(e.HResult, e.Message, false));
                        break;
                    }
                    SetPage(_WizardPageEnum.WIZPAGE_RESTORE_PROGRESS);
                    RestoreFinished?.Invoke(this, new _DAxLocalBackupEvents_RestoreFinishedEvent(0, string.Empty, true));
                    break;
            }
        }

        private void SetPage(_WizardPageEnum newPage)
        {
            _WizardPageEnum oldPage = page;
            page = newPage;
            lblPage.Text = newPage.ToString();
            txtFolders.Visible = newPage == _WizardPageEnum.WIZPAGE_BACKUP_FILESET;
            txtBackupFile.Visible = newPage == _WizardPageEnum.WIZPAGE_BACKUP_LOCATION;
            txtRestoreFile.Visible = newPage == _WizardPageEnum.WIZPAGE_RESTORE_LOCATION;
            txtRestoreFolder.Visible = newPage == _WizardPageEnum.WIZPAGE_RESTORE_LOCATION;
            ((WizardButton)buttons[1]).Visible = newPage == _WizardPageEnum.WIZPAGE_BACKUP_LOCATION;
            ((WizardButton)buttons[2]).CaptionString =
                newPage == _WizardPageEnum.WIZPAGE_BACKUP_EXCLUDES || newPage == _WizardPageEnum.WIZPAGE_BACKUP_SETTINGS ? "Save" : "Next >>";
            if (oldPage != newPage)
                WizardPageChanged?.Invoke(this, new _DAxLocalBackupEvents_WizardPageChangedEvent(oldPage, newPage));
        }
    }
}
