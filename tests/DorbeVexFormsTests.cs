using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Client.Library.UI.UserControls.Options;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using Xunit;

namespace VALSAFEN.Tests
{
    public class DorbeVexFormsTests
    {
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T) parent.Controls.Find(name, true).Single();
        }

        // 066 options: the language page lists the application's cultures and, on EndEdit, saves the
        // chosen one where LocalizationManager reads it back.
        [Fact]
        public void LanguagePageSavesTheChosenCultureAndItIsReadBack()
        {
            var cultureFile = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "culture");
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            var culture = Thread.CurrentThread.CurrentCulture;
            LocalizationManager.SaveApplicationCulture(CultureInfo.GetCultureInfo("fr"));
            try
            {
                using (var form = new Form())
                {
                    var page = new OptionsChangeLanguage();
                    form.Controls.Add(page);
                    form.Show();
                    Assert.Equal("Language", page.Caption);

                    // French has no resources here, so nothing is selected and EndEdit saves nothing.
                    var languages = Find<ComboBox>(page, "cbLanguage");
                    Assert.Equal(-1, languages.SelectedIndex);
                    page.EndEdit();
                    Assert.False(page.LanguageChanged);
                    Assert.Equal("fr", LocalizationManager.GetApplicationCulture().Name);

                    languages.SelectedIndex = languages.Items.Cast<Tuple<CultureInfo, string>>().ToList().FindIndex(i => i.Item1.Name == "en");
                    page.EndEdit();
                    Assert.True(page.LanguageChanged);
                    Assert.Equal("en", LocalizationManager.GetApplicationCulture().Name);
                    Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);
                }
            }
            finally
            {
                File.Delete(cultureFile);
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // 067/039 offer a new account another security type: only UltraSafe Max asks for a passphrase,
        // typed twice alike; the dialog hands back the type and passphrase for Account.ChangeAccountType.
        [Fact]
        public void AccountTypeDialogHandsBackTheChosenTypeAndPassphrase()
        {
            using (var dialog = new FrmChangeAccountTypeDialog(SecurityType.Regular))
            {
                dialog.Show();
                var ok = Find<Button>(dialog, "btnOK");
                var passphrase = Find<TextBox>(dialog, "txtPassphrase");
                Assert.False(ok.Enabled);
                Assert.False(passphrase.Enabled);

                Find<RadioButton>(dialog, "rbUltrasafeMax").Checked = true;
                Assert.True(ok.Enabled);
                Assert.True(passphrase.Enabled);
                passphrase.Text = "correct horse";
                Find<TextBox>(dialog, "txtConfirmPassphrase").Text = "correct horse";
                ok.PerformClick();

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(SecurityType.UltrasafeMax, dialog.NewSecurityType);
                Assert.Equal("correct horse", dialog.PassPhrase);
            }
        }

        // Going back to Standard clears the passphrase, so none is handed on with that type.
        [Fact]
        public void AccountTypeDialogDropsThePassphraseWhenLeavingUltrasafeMax()
        {
            using (var dialog = new FrmChangeAccountTypeDialog(SecurityType.UltrasafeMax))
            {
                dialog.Show();
                var ok = Find<Button>(dialog, "btnOK");
                var passphrase = Find<TextBox>(dialog, "txtPassphrase");
                passphrase.Text = "secret";

                Find<RadioButton>(dialog, "rbRegular").Checked = true;
                Assert.Equal(string.Empty, passphrase.Text);
                Assert.False(passphrase.Enabled);
                ok.PerformClick();

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(SecurityType.Regular, dialog.NewSecurityType);
                Assert.Equal(string.Empty, dialog.PassPhrase);
            }
        }

        // The speed track window draws the speed history: the graph scales the fastest sample to
        // 20 px below the top and spaces the samples over the width.
        [Fact]
        public void SpeedTrackGraphScalesTheHistoryToTheWindow()
        {
            var history = new SpeedHistory(10);
            using (var form = new FrmSpeedTrack(history))
            {
                form.Show();
                foreach (var speed in new long[] { 1000, 4000, 2000 })
                {
                    history.Add(speed);
                    Thread.Sleep(20);
                }
                form.Refresh();

                var graph = new FrmSpeedTrack.Graph(history.History);
                Assert.True(graph.CanBuild);
                Assert.Equal(4000, graph.MaxSpeed);
                graph.CalculatePoints(550, 250, history.Size);
                Assert.Equal(3, graph.Points.Length);
                Assert.Equal(50f, graph.Points[0].X);
                Assert.Equal(20f, graph.MaxSpeedPoint.Y, 3);
            }
        }

        private class ThreadedDeleteProcessor : IDeleteProcessor
        {
            public event FinishDeleteHandler Finish;
            public event DeleteProgressHandler Progress;

            public void Delete()
            {
                Thread.Sleep(200);
                Progress?.Invoke(this, new DeleteProgressEventArgs { FilesProcessed = 1, FilesTotal = 2 });
                Finish?.Invoke(this, new FinishDeleteEventArgs { FilesProcessed = 2, FilesTotal = 2 });
            }
        }

        // The recovery control deletes on a worker thread behind FrmDelete: the modal dialog
        // returns when the processor finishes, and a finish without an error lets the control
        // drop the deleted items.
        [Fact]
        public void DeleteDialogClosesWhenTheProcessorFinishes()
        {
            var processor = new ThreadedDeleteProcessor();
            using (var dialog = new FrmDelete(processor))
            using (var safety = new System.Windows.Forms.Timer { Interval = 10000 })
            {
                var closedByTimer = false;
                safety.Tick += (s, e) => { closedByTimer = true; dialog.Close(); };
                safety.Start();
                new Thread(processor.Delete) { IsBackground = true }.Start();
                dialog.ShowDialog();

                Assert.False(closedByTimer);
                Assert.False(dialog.FinishedWithError);
            }
        }

        // The command binder enables the buttons of a command while it can execute; once the
        // binder is disposed, a command bound to two buttons no longer drives either of them.
        [Fact]
        public void DisposedCommandBinderNoLongerDrivesTheButtons()
        {
            var canExecute = false;
            var command = new DelegateCommand(() => { }, () => canExecute);
            using (var first = new Button())
            using (var second = new Button())
            {
                var binder = new CommandBinder();
                binder.Bind(command, first);
                binder.Bind(command, second);
                command.InvokeRefreshRequried(EventArgs.Empty);
                Assert.False(first.Enabled || second.Enabled);

                binder.Dispose();
                canExecute = true;
                command.InvokeRefreshRequried(EventArgs.Empty);
                Assert.False(first.Enabled || second.Enabled);
            }
        }
    }
}
