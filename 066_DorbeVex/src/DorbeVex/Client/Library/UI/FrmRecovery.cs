/*
 * Shows the progress and log of a recovery run, fed by three Caliburn.Micro message handlers for
 * processor messages, batch messages and progress snapshots. Errors, warnings and notices become
 * FileListViewItem entries in _items, which a virtual-mode ListView reads by index. Progress
 * snapshots are throttled by a stopwatch and drawn into the progress bar and labels. The Pause and
 * Cancel buttons only raise RecoveryPause and RecoveryCancel, so whoever subscribes must act on
 * them. A Started message stores the target folder used by Open Folder, and a Completed message
 * writes the final log entry and disables the buttons.
 */
namespace DorbeVex.Client.Library.UI;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Operations;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;
using VALSAFEN.SharedEverywhere;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Alphaleonis.Win32.Filesystem;

public class FrmRecovery : VALSAFENForm, Caliburn.Micro.IHandle, Caliburn.Micro.IHandle<RecoveryProcessorMessage>,
                          Caliburn.Micro.IHandle<RecoveryBatchProcessorMessage>,
                          Caliburn.Micro.IHandle<IRecoveryProgress>
{
    /// <summary>
    /// Static, so it is shared by every instance: set by RecoveryStarted, cleared by
    /// RecoveryCompleted, and exposed through RecoverInProgress.
    /// </summary>
    private static bool _recoverInProgress;
    /// <summary>
    /// Only grows and is only changed inside SafeInvoke; the position of an entry here is its row
    /// index in flvFiles.
    /// </summary>
    private readonly List<FileListViewItem> _items = new List<FileListViewItem>();

    /// <summary>
    /// Not running until the first progress message, so that first message is always drawn; it is
    /// restarted after each redraw.
    /// </summary>
    private readonly Stopwatch _watch = new Stopwatch();

    private bool _isPause;

    /// <summary>
    /// Set when the user confirms Cancel; it makes RecoveryCompleted return early and makes batch
    /// messages be ignored. RecoveryStarted clears it.
    /// </summary>
    private bool _isUserCancel;

    /// <summary>
    /// Set from the Started message; Open Folder checks it exists before launching it.
    /// </summary>
    private string _recoveryTargetPath;

    private ColorButton btnCancel;

    private ColorButton btnOpenFolder;

    private ColorButton btnPause;

    private IContainer components;

    private Label lFiles;

    private ImageList lLargeList;

    private Label lStatus;

    private Label lTotalProgress;

    private Panel panel1;

    private Panel panel2;
    /// <summary>
    /// Latest drawn snapshot; while it is null, RecoveryCompleted reports a completion with errors
    /// even when no error message came.
    /// </summary>
    private IRecoveryProgress recoveryProgress;

    /// <summary>
    /// Backing delegate for RecoveryCancel, invoked by OnRecoveryCancel.
    /// </summary>
    private Action recoveryCancel;

    private Action<bool> recoveryPause;

    public FrmRecovery()
    {
        this.InitializeComponent();
        // Each designer icon is redrawn onto a 16x16 bitmap in a 32-bit list; the old list is
        // disposed, so SmallImageList must be pointed at the new one.
        var newImageList =
            new ImageList(this.components) { ColorDepth = ColorDepth.Depth32Bit, TransparentColor = Color.Transparent };
        foreach (Image image in this.lLargeList.Images)
        {
            var bitmap = new Bitmap(16, 16);
            Graphics g = Graphics.FromImage(bitmap);
            g.DrawImage(image, 0, 0);
            newImageList.Images.Add(bitmap);
        }

        this.lLargeList.Dispose();
        this.lLargeList = newImageList;
        this.flvFiles.SmallImageList = this.lLargeList;

        this.Icon = ImageResource.ApplicationIcon;

        this.lFiles.Text = string.Empty;
        this.lTotalProgress.Text = Resources.FrmRecovery_Default_TotalProgress_Text;
        this.pbTotal.Maximum = 100;

        // In virtual mode the list holds no items; it asks RetrieveVirtualItem for each visible
        // row, and OnFileEvent grows the size.
        this.flvFiles.VirtualMode = true;
        this.flvFiles.SetVirtualListSize(0);

        this.flvFiles.RetrieveVirtualItem +=
            (_, e) =>
            {
                // Safe to index because the virtual size is set to _items.Count only after each
                // add.
                FileListViewItem result = this._items[e.ItemIndex];
                e.Item = result.GetListViewItem();
            };
    }

    public event Action RecoveryCancel
    {
        add
        {
            // Lock-free add: read the current delegate, combine, and swap it in only if the field
            // is unchanged; otherwise retry with the value another thread wrote.
            Action action = this.recoveryCancel;
            Action action2;
            do
            {
                action2 = action;
                var action3 = (Action)Delegate.Combine(action2, value);
                action = Interlocked.CompareExchange(ref this.recoveryCancel, action3, action2);
            } while ((object)action != action2);
        }
        remove
        {
            Action action = this.recoveryCancel;
            Action action2;
            do
            {
                action2 = action;
                var action3 = (Action)Delegate.Remove(action2, value);
                action = Interlocked.CompareExchange(ref this.recoveryCancel, action3, action2);
            } while ((object)action != action2);
        }
    }

    public event Action<bool> RecoveryPause
    {
        add
        {
            Action<bool> action = this.recoveryPause;
            Action<bool> action2;
            do
            {
                action2 = action;
                var action3 = (Action<bool>)Delegate.Combine(action2, value);
                action = Interlocked.CompareExchange(ref this.recoveryPause, action3, action2);
            } while ((object)action != action2);
        }
        remove
        {
            Action<bool> action = this.recoveryPause;
            Action<bool> action2;
            do
            {
                action2 = action;
                var action3 = (Action<bool>)Delegate.Remove(action2, value);
                action = Interlocked.CompareExchange(ref this.recoveryPause, action3, action2);
            } while ((object)action != action2);
        }
    }

    public static bool RecoverInProgress { get => _recoverInProgress; set => _recoverInProgress = value; }

    public void RecoveryStarted(long total, string finalDirectory)
    {
        this._isUserCancel = false;
        _recoverInProgress = true;

        this._recoveryTargetPath = finalDirectory;
    }

    /// <summary>
    /// The in-progress flag is cleared even on user cancel, but then nothing is logged and the
    /// buttons are left as the cancel handler set them. With no error message the outcome is
    /// Information only if a snapshot exists with zero failures, else Warning; an error message is
    /// logged and also shown in a modal box.
    /// </summary>
    public void RecoveryCompleted(string errorMessage)
    {
        _recoverInProgress = false;
        if (this._isUserCancel)
        {
            return;
        }

        if (string.IsNullOrEmpty(errorMessage))
        {
            if (this.recoveryProgress != null && this.recoveryProgress.FailedCount == 0)
            {
                this.OnFileEvent(Event.Information, Resources.FrmRecovery_RecoveryCompleted_Recovery_completed_successfully_);
            }
            else
            {
                this.OnFileEvent(Event.Warning, Resources.FrmRecovery_RecoveryCompleted_Recovery_completed_with_errors_);
            }
        }
        else
        {
            this.OnFileEvent(Event.Error, errorMessage);
            this.SafeInvoke(
                () =>
                    ElriVia.Show(this, errorMessage, ElriViaButtons.OK, MessageBoxIcon.Hand));
        }

        this.SafeInvoke(
            () =>
            {
                this.btnCancel.Enabled = false;
                this.btnPause.Enabled = false;
            }
                       );
    }

    /// <summary>
    /// Decimal division avoids integer truncation: 512 of 2048 gives 0.25 * 100 = 25. Zero or
    /// negative inputs give 0, and completed sizes above the total are capped at 100.
    /// </summary>
    private int GetPercents(long completedSize, long totalSize)
    {
        if (totalSize <= 0 || completedSize <= 0)
        {
            return 0;
        }

        var percents = Convert.ToInt32(completedSize / (decimal)totalSize * 100);
        if (percents > 100)
        {
            return 100;
        }

        return percents >= 0 ? percents : 0;
    }

    public void FileError(string reason, string filePath) => this.OnFileEvent(Event.Error, reason, filePath);

    public void OnError(string errorMessage) => this.OnFileEvent(Event.Error, errorMessage);

    public void OnWarning(string warningMessage) => this.OnFileEvent(Event.Warning, warningMessage);

    /// <summary>
    /// The entry and its timestamp are made on the calling thread; the add and list resize run on
    /// the UI thread, resize last.
    /// </summary>
    private void OnFileEvent(Event eventCode, string reason, string filePath = null)
    {
        var infoItem = new FileListViewItem(eventCode, reason, filePath);
        this.SafeInvoke(
            () =>
            {
                this._items.Add(infoItem);

                this.flvFiles.SetVirtualListSize(this._items.Count);
            });
    }

    /// <summary>
    /// The button text names the action the next click performs, and the event receives the new
    /// state (true means paused).
    /// </summary>
    private void _btnPauseClick(object sender, EventArgs e)
    {
        if (this._isPause)
        {
            this._isPause = false;
            this.btnPause.Text = Resources.FrmRecovery_btnPause_Click_Pause;
            this.OnFileEvent(Event.Information, Resources.FrmRecovery_btnPause_Click_Recovery_resumed);
        }
        else
        {
            this._isPause = true;
            this.btnPause.Text = Resources.FrmRecovery_btnPause_Click_Resume;
            this.OnFileEvent(Event.Information, Resources.FrmRecovery_btnPause_Click_Recovery_paused);
        }

        this.OnRecoveryPause(this._isPause);
    }

    private void OnRecoveryCancel() => this.recoveryCancel?.Invoke();

    private void OnRecoveryPause(bool isPause) => this.recoveryPause?.Invoke(isPause);

    private void _btnOpenFolderClick(object sender, EventArgs e)
    {
        // If Started never arrived the path is unset, and the user gets the "doesn't exist"
        // message.
        if (Directory.Exists(this._recoveryTargetPath))
        {
            ProcessHelper.RunProcess(this._recoveryTargetPath, null);
        }
        else
        {
            ElriVia.Show(this,
                string.Format(Resources.FrmRecovery_btnOpenFolder_Click_Directory___0___doesn_t_exist,
                    this._recoveryTargetPath),
                ElriViaButtons.OK, MessageBoxIcon.Asterisk);
        }
    }

    #region Implementation of IHandle<RecoveryProcessorMessage>

    public void Handle(RecoveryProcessorMessage message)
    {
        // Unknown message types throw. Operation and Paused are ignored on purpose.
        switch (message.MessageType)
        {
            case RecoveryProcessorMessage.MessageTypes.Started:
                this.RecoveryStarted(message.Total, message.Target);
                break;

            case RecoveryProcessorMessage.MessageTypes.Completed:
                this.RecoveryCompleted(message.Message);
                break;

            case RecoveryProcessorMessage.MessageTypes.Warning:
                this.OnWarning(message.Message);
                break;

            case RecoveryProcessorMessage.MessageTypes.Error:
                this.OnError(message.Message);
                break;

            case RecoveryProcessorMessage.MessageTypes.Operation:
            case RecoveryProcessorMessage.MessageTypes.Paused:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region Implementation of IHandle<RecoveryBatchProcessorMessage>

    /// <summary>
    /// After a user cancel all batch messages are dropped; otherwise only errors, warnings and file
    /// errors are logged, progress kinds are ignored, and an unknown kind throws.
    /// </summary>
    public void Handle(RecoveryBatchProcessorMessage message)
    {
        if (this._isUserCancel)
        {
            return;
        }

        switch (message.MessageType)
        {
            case RecoveryBatchProcessorMessage.MessageTypes.Error:
                this.OnError(message.Message);
                break;

            case RecoveryBatchProcessorMessage.MessageTypes.Warning:
                this.OnWarning(message.Message);
                break;

            case RecoveryBatchProcessorMessage.MessageTypes.FileError:
                this.FileError(message.Message, message.FilePath);
                break;

            case RecoveryBatchProcessorMessage.MessageTypes.Operation:
            case RecoveryBatchProcessorMessage.MessageTypes.ExtractProgress:
            case RecoveryBatchProcessorMessage.MessageTypes.FileStarted:
            case RecoveryBatchProcessorMessage.MessageTypes.FileSuccess:
            case RecoveryBatchProcessorMessage.MessageTypes.FileProgress:
            case RecoveryBatchProcessorMessage.MessageTypes.RestartCurrentFile:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #endregion

    #region Implementation of IHandle<IRecoveryProgress>

    public void Handle(IRecoveryProgress message)
    {
        // Redraw when every file is done (so the final state always shows), before the first
        // redraw, or after 500 ms. Messages at 0, 200 and 600 ms redraw at 0 and 600.
        var changeView = message.TotalCount == message.CompletedCount + message.FailedCount
                         || !this._watch.IsRunning
                         || this._watch.ElapsedMilliseconds > 500;

        if (changeView)
        {
            this.ChangeView(message);
            this._watch.Restart();
        }
    }

    private void ChangeView(IRecoveryProgress recoveryProgress)
    {
        // Stored before marshalling so RecoveryCompleted can read FailedCount; failed and
        // in-progress bytes count as processed in the percentage and size label.
        this.recoveryProgress = recoveryProgress;

        var percent = this.GetPercents(
            recoveryProgress.CompletedSize + recoveryProgress.InProgressSize + recoveryProgress.FailedSize,
            recoveryProgress.TotalSize);

        this.SafeInvoke(
            () =>
            {
                this.pbTotal.Value = percent;
                this.lTotalProgress.Text =
                    $"Size: {(recoveryProgress.CompletedSize + recoveryProgress.InProgressSize + recoveryProgress.FailedSize).ToSizeString()} / {recoveryProgress.TotalSize.ToSizeString()}";
                this.lFiles.Text =
                    string.Format(Resources.FrmRecovery_FileCounter_Text,
                        recoveryProgress.CompletedCount + recoveryProgress.InProgressCount +
                        recoveryProgress.FailedCount, recoveryProgress.TotalCount);
                this.lblErrors.Text = Resources.FrmRecovery_PushToNotifications_Errors_ +
                                      (this.recoveryProgress == null ? 0 : this.recoveryProgress.FailedCount);
            });
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer layout plus two handlers. Ctrl+C checks the C and Control bits of KeyData, copies
    /// the selected indices, and builds one line per entry (event padded to five, reason, then file
    /// if any). The clipboard is written on an STA thread, as Clipboard requires, and Join blocks
    /// the UI until it ends; any exception in it is caught and dropped. Cancel asks Yes/No, and on
    /// Yes sets _isUserCancel, disables both buttons, logs a warning and raises RecoveryCancel.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        var resources = new ComponentResourceManager(typeof(FrmRecovery));
        this.lLargeList = new ImageList(this.components);

        this.panel1 = new Panel();
        this.flvFiles = new ListView();
        this.columnHeader1 = new ColumnHeader();
        this.columnHeader2 = new ColumnHeader();
        this.btnOpenFolder = new ColorButton();
        this.lTotalProgress = new Label();
        this.pbTotal = new ProgressBar();
        this.btnPause = new ColorButton();
        this.btnCancel = new ColorButton();
        this.panel2 = new Panel();
        this.lFiles = new Label();
        this.lblErrors = new Label();
        this.panel1.SuspendLayout();
        this.panel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // lLargeList
        // 
        this.lLargeList.ImageStream = ((ImageListStreamer)resources.GetObject("lLargeList.ImageStream"));
        this.lLargeList.TransparentColor = Color.Transparent;
        this.lLargeList.Images.SetKeyName(0, "eInformation.ico");
        this.lLargeList.Images.SetKeyName(1, "eWarning.ico");
        this.lLargeList.Images.SetKeyName(2, "eError.ico");
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.BackColor = Color.Silver;
        this.panel1.Controls.Add(this.flvFiles);
        this.panel1.Name = "panel1";
        // 
        // flvFiles
        // 
        this.flvFiles.BorderStyle = BorderStyle.None;
        this.flvFiles.Columns.AddRange(new[]
            { this.columnHeader1, this.columnHeader2 });
        resources.ApplyResources(this.flvFiles, "flvFiles");
        this.flvFiles.FullRowSelect = true;
        this.flvFiles.GridLines = true;
        this.flvFiles.Name = "flvFiles";
        this.flvFiles.SmallImageList = this.lLargeList;
        this.flvFiles.UseCompatibleStateImageBehavior = false;
        this.flvFiles.View = View.Details;
        this.flvFiles.KeyDown +=
            (sender, e) =>
            {
                if ((e.KeyData & (Keys.C | Keys.Control)) == (Keys.C | Keys.Control))
                {
                    ListView.SelectedIndexCollection selected = this.flvFiles.SelectedIndices;
                    if (selected.Count > 0)
                    {
                        var data = new int[selected.Count];
                        selected.CopyTo(data, 0);

                        var copyTask = new Thread(
                            () =>
                            {
                                try
                                {

                                    var textToCopy = new StringBuilder();
                                    foreach (var i in data)
                                    {
                                        FileListViewItem item = this._items[i];

                                        if (string.IsNullOrEmpty(item.FileName))
                                        {
                                            textToCopy.AppendFormat("{0} | {1}{2}", item.Event.ToString().PadRight(5), item.Reason, Environment.NewLine);
                                        }
                                        else
                                        {
                                            textToCopy.AppendFormat("{0} | {1} | {2}{3}", item.Event.ToString().PadRight(5), item.Reason, item.FileName, Environment.NewLine);
                                        }
                                    }

                                    Clipboard.SetText(textToCopy.ToString());
                                }
                                catch (Exception)
                                {
                                }
                            });

                        copyTask.SetApartmentState(ApartmentState.STA);
                        copyTask.Start();
                        copyTask.Join();
                        e.Handled = true;
                    }

                    e.SuppressKeyPress = true;
                }
            };
        // 
        // columnHeader1
        // 
        this.columnHeader1.Name = "columnHeader1";
        resources.ApplyResources(this.columnHeader1, "columnHeader1");
        // 
        // columnHeader2
        // 
        this.columnHeader2.Name = "columnHeader2";
        resources.ApplyResources(this.columnHeader2, "columnHeader2");
        // 
        // btnOpenFolder
        // 
        resources.ApplyResources(this.btnOpenFolder, "btnOpenFolder");
        this.btnOpenFolder.Name = "btnOpenFolder";
        this.btnOpenFolder.UseVisualStyleBackColor = true;
        this.btnOpenFolder.Click += this._btnOpenFolderClick;
        // 
        // lTotalProgress
        // 
        resources.ApplyResources(this.lTotalProgress, "lTotalProgress");
        this.lTotalProgress.Name = "lTotalProgress";
        // 
        // pbTotal
        // 
        resources.ApplyResources(this.pbTotal, "pbTotal");
        this.pbTotal.Name = "pbTotal";
        // 
        // btnPause
        // 
        resources.ApplyResources(this.btnPause, "btnPause");
        this.btnPause.Name = "btnPause";
        this.btnPause.UseVisualStyleBackColor = true;
        this.btnPause.Click += this._btnPauseClick;
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click +=
            (_, __) =>
            {
                if (DialogResult.Yes == ElriVia.Show(
                    this,
                    Resources.MB_RecoverProgress_Question_Abort,
                    ElriViaButtons.YesNo,
                    MessageBoxIcon.Question))
                {
                    this._isUserCancel = true;
                    this.btnCancel.Enabled = false;
                    this.btnPause.Enabled = false;
                    this.OnFileEvent(Event.Warning, Resources.FrmRecovery_btnCancel_Click_Recovery_canceled);
                    this.OnRecoveryCancel();
                }
            };
        // 
        // panel2
        // 
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Controls.Add(this.lFiles);
        this.panel2.Controls.Add(this.lblErrors);
        this.panel2.Name = "panel2";
        // 
        // lFiles
        // 
        this.lFiles.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(this.lFiles, "lFiles");
        this.lFiles.Name = "lFiles";
        // 
        // lblErrors
        // 
        this.lblErrors.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(this.lblErrors, "lblErrors");
        this.lblErrors.Name = "lblErrors";
        // 
        // FrmRecovery
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.btnOpenFolder);
        this.Controls.Add(this.lTotalProgress);
        this.Controls.Add(this.pbTotal);
        this.Controls.Add(this.btnPause);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.panel2);
        this.MaximizeBox = false;
        this.Name = "FrmRecovery";
        this.panel1.ResumeLayout(false);
        this.panel2.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private ListView flvFiles;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ProgressBar pbTotal;
    private Label lblErrors;

    /// <summary>
    /// components owns the image lists, including the replacement built in the constructor.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The order matches the designer's image keys (information, warning, error), since
    /// GetListViewItem casts the value to ImageIndex.
    /// </summary>
    private enum Event
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// Immutable log entry whose time is taken when it is constructed.
    /// </summary>
    private sealed class FileListViewItem
    {
        private readonly Event _event;

        private readonly string _fileName;

        private readonly string _reason;

        private readonly DateTime _time;


        public FileListViewItem(Event eventCode, string reason, string fileName = null)
        {
            this._event = eventCode;
            this._reason = reason;
            this._fileName = fileName;
            this._time = DateTime.Now;
        }

        public Event Event => this._event;

        public string Reason => this._reason;

        public string FileName => this._fileName;

        public DateTime Time => this._time;

        /// <summary>
        /// A new ListViewItem is built on every request: "[time] reason", then the file name or
        /// empty, with the icon picked by event.
        /// </summary>
        public ListViewItem GetListViewItem()
        {
            var result = new ListViewItem($"[{this._time}] {this._reason}");
            result.SubItems.Add(string.IsNullOrEmpty(this._fileName) ? string.Empty : this._fileName);
            result.ImageIndex = (int)this._event;
            result.EnsureVisible();
            return result;
        }
    }

    #endregion
}
