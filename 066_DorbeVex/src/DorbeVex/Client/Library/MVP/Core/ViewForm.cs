using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// A form that is the view of one presenter. Setting Presenter disconnects the old one,
    /// hands the view to the new one and lets the form bind to it.
    /// </summary>
    public class ViewForm<TPresenter> : Form, IView where TPresenter : class, IPresenter
    {
        private TPresenter presenter;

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
        public bool? Result { get; set; }

        public void RefreshBindings()
        {
            ViewBindings.WriteValues(this);
        }

        protected virtual void OnPresenterConnected(TPresenter presenter)
        {
        }

        protected virtual void OnPresenterDisconnected(TPresenter presenter)
        {
        }
    }

    internal static class ViewBindings
    {
        //Pushes what the controls show into the bound presenter
        internal static void WriteValues(Control control)
        {
            foreach (Binding binding in control.DataBindings)
            {
                binding.WriteValue();
            }
            foreach (Control child in control.Controls)
            {
                WriteValues(child);
            }
        }
    }
}
