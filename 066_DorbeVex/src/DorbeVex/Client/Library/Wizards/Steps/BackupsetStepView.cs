using System.IO;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The backup set step's page in plainest form: a check-box tree whose nodes are folders (the
    /// drives first, children read on expanding); checking a node adds the folder to the set,
    /// unchecking removes it. The size of the set is shown below.
    /// </summary>
    public class BackupsetStepView : ViewUserControl<IBackupsetStepPresenter>, IBackupsetStepView
    {
        private readonly TreeView tree = new TreeView { Name = "tree", CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly Label lblSize = new Label { Name = "lblSize", Dock = DockStyle.Bottom };
        private bool filling;

        public BackupsetStepView()
        {
            Controls.Add(tree);
            Controls.Add(lblSize);
            tree.BeforeExpand += (s, e) => AddChildren(e.Node);
            tree.AfterCheck += Tree_AfterCheck;
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        public bool ShowAjaxProgress { get; set; }

        public TreeView Tree
        {
            get { return tree; }
        }

        protected override void OnPresenterConnected(IBackupsetStepPresenter presenter)
        {
            ((BackupsetStepPresenter)presenter).FillView();
        }

        public void FillTree(string userName, SmartScannerSettings scannerSettings = null)
        {
            filling = true;
            tree.Nodes.Clear();
            foreach (var drive in DriveInfo.GetDrives())
            {
                tree.Nodes.Add(NewNode(drive.Name));
            }
            filling = false;
            ShowSize();
        }

        private TreeNode NewNode(string path)
        {
            string name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
            var node = new TreeNode(string.IsNullOrEmpty(name) ? path : name) { Name = path, Tag = path };
            node.Checked = Presenter.ProtectManager.IsProtected(path);
            node.Nodes.Add(new TreeNode());
            return node;
        }

        private void AddChildren(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null) return;
            filling = true;
            node.Nodes.Clear();
            try
            {
                foreach (var dir in Directory.GetDirectories((string)node.Tag))
                {
                    node.Nodes.Add(NewNode(dir));
                }
            }
            catch (IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
            filling = false;
        }

        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (filling) return;
            string path = (string)e.Node.Tag;
            if (e.Node.Checked)
                Presenter.ProtectManager.AddProtectDir(path, false);
            else
                Presenter.ProtectManager.RemoveProtectItem(path);
            ((BackupsetStepPresenter)Presenter).SelectionChanged();
            ShowSize();
        }

        private void ShowSize()
        {
            lblSize.Text = Presenter.BackupsetSize.ToSizeString();
        }

        public void ShowDialogSizeExceeded(Account account, long backupsetSize, long existingSize)
        {
            ElriVia.Show(this, VALSAFEN.Client.Core.Properties.Resources.Exceptions_AccountSizeExceededException, ElriViaButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowCacheSpaceWarning(Account acc, long backupsetSize)
        {
        }
    }
}
