using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.ObraLio.Contracts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The classic view (066 FrmClassicView): its backup tree and recovery control, and a restore
    /// started from the recovery control's menu against the server stand-in.
    /// </summary>
    public class DorbeVexRecoveryUiTests
    {
        private sealed class RunningApp : VALSAFEN.Client.Core.AccountManagement.IAppTerminator
        {
            public bool IsApplicationTerminated => false;

            public void TerminateApp(string errorMsg) => throw new InvalidOperationException(errorMsg);
        }

        // The classic view opens with the backup tree loaded; on its Restore page the recovery
        // control shows the backed-up folder, and Restore on it (target: the account's recovery
        // folder, OK in the target dialog) brings the file back through FrmRecovery and 045's
        // recovery processor.
        [Fact]
        public void RestoreFromTheClassicViewsRecoveryControlBringsTheFileBack()
        {
            // The forms install their synchronization context on this thread; later tests on it
            // get the one they found.
            SynchronizationContext previousContext = SynchronizationContext.Current;
            try
            {
                RestoreThroughTheClassicView();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        // The Backup page lists the files of the folder chosen in its tree (a virtual list, whose
        // rows are made as they are drawn): a folder's own files, not its subfolder's. It shows the
        // account's stored set: a stored folder's file is ticked. Checking a row's box puts that
        // file alone in the set, Space on a stored folder's node takes it out, and closing the
        // view stores the set so changed.
        [Fact]
        public void BackupPageListsTheChosenFoldersFiles()
        {
            SynchronizationContext previousContext = SynchronizationContext.Current;
            string folder = Path.Combine(Path.GetTempPath(), "bui-" + Guid.NewGuid().ToString("N"));
            // Under the home folder, one of the tree's roots (the temporary folder is left out of backups).
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string docs = Path.Combine(home, "bui-" + Guid.NewGuid().ToString("N"), "docs");
            Directory.CreateDirectory(Path.Combine(docs, "sub"));
            File.WriteAllText(Path.Combine(docs, "b.txt"), "b");
            File.WriteAllText(Path.Combine(docs, "a.txt"), "a");
            File.WriteAllText(Path.Combine(docs, "sub", "c.txt"), "c");
            try
            {
                using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
                {
                    Account account = RestoreTests.SignInWithBackedUpFile(standIn, folder, "bea", out _);
                    Global.Account = account;
                    Design.Mode = false;
                    Global.AppTerminator = new RunningApp();
                    string sub = Path.Combine(docs, "sub");
                    OnlineBackupRepository.Save(account.Login, new string[0], new[] { sub });
                    using (var view = new FrmClassicView(account))
                    {
                        view.Show();
                        Application.DoEvents();
                        TreeView tree = view.BackupTree.TreeViewControl;
                        // Opened from the home folder down to the folder, as a user clicks through it.
                        TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == Path.GetFileName(home));
                        while (((string)node.Tag).TrimEnd('/') != docs)
                        {
                            node.Expand();
                            node = node.Nodes.Cast<TreeNode>().Single(n => (docs + "/").StartsWith(((string)n.Tag).TrimEnd('/') + "/"));
                        }
                        tree.SelectedNode = node;
                        Application.DoEvents();

                        var files = (ListView)view.BackupTree.Controls.Find("ltvFiles", true)[0];
                        Assert.Equal(new[] { "a.txt", "b.txt" }, Enumerable.Range(0, files.VirtualListSize).Select(i => files.Items[i].Text));
                        // Drawing the rows puts none of them in the backup set.
                        Assert.False(view.BackupTree.ProtectManager.IsProtected(Path.Combine(docs, "a.txt")));
                        // As a click on the box sets it.
                        files.Items[0].Checked = true;
                        Assert.True(files.Items[0].Checked);
                        Assert.True(view.BackupTree.ProtectManager.IsProtected(Path.Combine(docs, "a.txt")));
                        Assert.False(view.BackupTree.ProtectManager.IsProtected(Path.Combine(docs, "b.txt")));

                        node.Expand();
                        tree.SelectedNode = node.Nodes.Cast<TreeNode>().Single(n => n.Text == "sub");
                        Application.DoEvents();
                        Assert.True(files.Items[0].Checked);
                        // The tree's own boxes are not drawn here; Space on the node chooses.
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(tree, new object[] { new KeyEventArgs(Keys.Space) });
                        Assert.False(view.BackupTree.ProtectManager.IsProtected(Path.Combine(sub, "c.txt")));
                        view.Close();
                    }
                    IProtectManager stored = Global.ProtectManagerFactory.Create();
                    OnlineBackupRepository.Load(account.Login, stored);
                    Assert.True(stored.IsProtected(Path.Combine(docs, "a.txt")));
                    Assert.False(stored.IsProtected(Path.Combine(sub, "c.txt")));
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        private static void RestoreThroughTheClassicView()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The account's backup server services answer at the UrlInfiniscale setting (127.0.0.1:8780).
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                Account account = RestoreTests.SignInWithBackedUpFile(standIn, folder, "uma", out byte[] content);
                Global.Account = account;
                // As ValleLin's start sets them: the controls run, not their designer, and the
                // program's terminator answers the MFA check (here: still running).
                Design.Mode = false;
                Global.AppTerminator = new RunningApp();

                string target = Path.Combine(folder, "restored");
                Directory.CreateDirectory(target);
                ((VALSAFEN.Client.Core.Settings.IFilterSettings)account.Settings).FolderRecovery = target;

                using (var view = new FrmClassicView(account))
                {
                    view.Show();
                    Application.DoEvents();
                    Assert.NotEqual(0, view.BackupTree.TreeViewControl.Nodes.Count);

                    view.LoadRecoveryTree();
                    var tree = view.RecoveryControl.Controls.Cast<Control>()
                        .SelectMany(c => c.Controls.Cast<Control>()).OfType<RecoveryTreeView>().Single();
                    TreeNode system = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "PC1");
                    system.Expand();
                    tree.SelectedNode = system.Nodes.Cast<TreeNode>().Single(n => n.Text == "docs");

                    // The target dialog is answered with OK as soon as it opens.
                    var answer = new System.Windows.Forms.Timer { Interval = 100 };
                    answer.Tick += (s, e) =>
                    {
                        FrmRecoveryPath dialog = Application.OpenForms.OfType<FrmRecoveryPath>().FirstOrDefault();
                        if (dialog != null)
                        {
                            answer.Stop();
                            dialog.AcceptButton.PerformClick();
                        }
                    };
                    answer.Start();
                    tree.ContextMenuStrip.Items["treeMenuItemRecover"].PerformClick();
                    answer.Dispose();

                    string restored = null;
                    for (int i = 0; i < 600 && restored == null; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(100);
                        restored = Directory.GetFiles(target, "a.txt", SearchOption.AllDirectories).FirstOrDefault();
                        if (restored != null && new FileInfo(restored).Length != content.Length) restored = null;
                    }
                    Assert.NotNull(restored);
                    Assert.Equal(content, File.ReadAllBytes(restored));
                    // The progress window closes once its restore has ended (before, closing only
                    // minimizes it); its message loop thread then ends.
                    FrmRecovery progress = Application.OpenForms.OfType<FrmRecovery>().Single();
                    for (int i = 0; i < 100 && !progress.IsDisposed; i++)
                    {
                        progress.Invoke(new Action(progress.Close));
                        Thread.Sleep(100);
                    }
                    Assert.True(progress.IsDisposed);
                }
            }
        }
    }
}
