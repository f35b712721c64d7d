using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Views
{
    /// <summary>
    /// The window of a wizard: the current step's view above Back, Next and Finish buttons that
    /// follow the presenter's CanMoveBack/CanMoveNext/CanFinish, and a status line for the wait
    /// message and errors. Completed is raised with Result when the view closes.
    /// </summary>
    public class WizardView : ViewForm<IWizardPresenter>, IWizardView
    {
        private readonly RedrawSuspendMode suspendMode;
        private readonly Panel stepPanel;
        private readonly Label statusLabel;
        private readonly Button backButton;
        private readonly Button nextButton;
        private readonly Button finishButton;

        public WizardView(RedrawSuspendMode suspendMode)
        {
            this.suspendMode = suspendMode;
            SuspendLayout();
            ClientSize = new Size(640, 460);
            StartPosition = FormStartPosition.CenterScreen;

            stepPanel = new Panel { Name = "stepPanel", Dock = DockStyle.Fill };
            var bottom = new Panel { Name = "navigationPanel", Dock = DockStyle.Bottom, Width = ClientSize.Width, Height = 44 };
            statusLabel = new Label { Name = "statusLabel", Dock = DockStyle.Bottom, Height = 22, ForeColor = Color.DarkRed };
            backButton = new Button { Name = "backButton", Text = "< Back", Size = new Size(90, 26), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            nextButton = new Button { Name = "nextButton", Text = "Next >", Size = new Size(90, 26), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            finishButton = new Button { Name = "finishButton", Text = "Finish", Size = new Size(90, 26), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            backButton.Location = new Point(ClientSize.Width - 300, 9);
            nextButton.Location = new Point(ClientSize.Width - 200, 9);
            finishButton.Location = new Point(ClientSize.Width - 100, 9);
            backButton.Click += (s, e) => Presenter.InvokeMoveBack();
            nextButton.Click += (s, e) => Presenter.InvokeMoveNext();
            finishButton.Click += (s, e) => Presenter.InvokeFinish();
            bottom.Controls.AddRange(new Control[] { backButton, nextButton, finishButton });

            Controls.Add(stepPanel);
            Controls.Add(statusLabel);
            Controls.Add(bottom);
            ResumeLayout(false);
        }

        public event Action<bool?> Completed;

        public Button BackButton
        {
            get { return backButton; }
        }

        public Button NextButton
        {
            get { return nextButton; }
        }

        public Button FinishButton
        {
            get { return finishButton; }
        }

        public void SetWizardStep(IView viewStep)
        {
            var control = (Control)viewStep;
            bool suspend = suspendMode != RedrawSuspendMode.NoSuspend;
            if (suspend) stepPanel.SuspendLayout();
            stepPanel.Controls.Clear();
            control.Dock = DockStyle.Fill;
            stepPanel.Controls.Add(control);
            BindStep(control);
            if (suspend) stepPanel.ResumeLayout(true);
            statusLabel.Text = string.Empty;
            UpdateNavigation();
        }

        /// <summary>
        /// Mono binds a control's data bindings only when its own binding context changes, which a
        /// step's controls added to the open window do not see: each bound one gets the window's.
        /// </summary>
        private void BindStep(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child.DataBindings.Count > 0) child.BindingContext = BindingContext;
                BindStep(child);
            }
        }

        public void StartWait(string message)
        {
            UseWaitCursor = true;
            statusLabel.ForeColor = SystemColors.ControlText;
            statusLabel.Text = message ?? string.Empty;
            Application.DoEvents();
        }

        public void StopWait()
        {
            UseWaitCursor = false;
            statusLabel.Text = string.Empty;
        }

        public void ShowError(string message)
        {
            statusLabel.ForeColor = Color.DarkRed;
            statusLabel.Text = message;
        }

        public void CloseView()
        {
            Close();
        }

        protected override void OnPresenterConnected(IWizardPresenter presenter)
        {
            presenter.PropertyChanged += PresenterPropertyChanged;
        }

        protected override void OnPresenterDisconnected(IWizardPresenter presenter)
        {
            presenter.PropertyChanged -= PresenterPropertyChanged;
        }

        /// <summary>
        /// The wizard starts (its first step shown) when the window opens; nothing else starts it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Presenter != null) Presenter.StartWizard();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            var handler = Completed;
            if (handler != null) handler(Result);
        }

        private void PresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateNavigation));
                return;
            }
            UpdateNavigation();
        }

        private void UpdateNavigation()
        {
            if (Presenter == null) return;
            bool hide = Presenter.HideWizardNavigationButtons;
            backButton.Visible = !hide;
            nextButton.Visible = !hide;
            finishButton.Visible = !hide;
            backButton.Enabled = Presenter.CanMoveBack;
            nextButton.Enabled = Presenter.CanMoveNext;
            finishButton.Enabled = Presenter.CanFinish;
            if (!string.IsNullOrEmpty(Presenter.TextMoveNext)) nextButton.Text = Presenter.TextMoveNext;
            if (!string.IsNullOrEmpty(Presenter.TextMoveBack)) backButton.Text = Presenter.TextMoveBack;
            if (!string.IsNullOrEmpty(Presenter.TextSubmit)) finishButton.Text = Presenter.TextSubmit;
        }
    }
}
