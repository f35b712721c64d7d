using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Views.Core
{
    /// <summary>
    /// A user control that is the view of one presenter (a wizard step or an options page).
    /// Shown is raised the first time the control becomes visible.
    /// </summary>
    public class ViewUserControl<TPresenter> : UserControl, IView where TPresenter : class, IPresenter
    {
        private TPresenter presenter;
        private bool shown;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TPresenter Presenter
        {
            get { return presenter; }
            set
            {
                if (presenter == value) return;
                if (presenter != null) OnPresenterDisconnected(presenter);
                presenter = value;
                if (presenter != null)
                {
                    presenter.SetView(this);
                    OnPresenterConnected(presenter);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Icon Icon { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool? Result { get; set; }

        public event EventHandler Shown;

        public void RefreshBindings()
        {
            foreach (Binding binding in DataBindings)
            {
                binding.WriteValue();
            }
            foreach (Control child in Controls)
            {
                RefreshBindings(child);
            }
        }

        private static void RefreshBindings(Control control)
        {
            foreach (Binding binding in control.DataBindings)
            {
                binding.WriteValue();
            }
            foreach (Control child in control.Controls)
            {
                RefreshBindings(child);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (shown || !Visible) return;
            shown = true;
            var handler = Shown;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnPresenterConnected(TPresenter presenter)
        {
        }

        protected virtual void OnPresenterDisconnected(TPresenter presenter)
        {
        }
    }
}
