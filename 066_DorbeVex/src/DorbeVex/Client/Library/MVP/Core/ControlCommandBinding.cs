using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// WinForm control command binding.
    /// Provide delegate Click -> executed command.
    /// </summary>
    public class ControlCommandBinding : PresenterCommandBinding
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="control">Winform control.</param>
        /// <param name="presenterCommand"><see cref="PresenterCommand"/>.</param>
        public ControlCommandBinding(Control control, PresenterCommand presenterCommand)
            : base(control, presenterCommand)
        {
            // Clicks are forwarded to the command with a null parameter.
            control.Click += new EventHandler(control_Click);

        }
        /// <summary>
        /// Gets winform control.
        /// </summary>
        public Control Control
        {
            get { return Target as Control; }
        }

        protected override void OnCommandCanExecuteChanged()
        {
            // CanExecute is also queried with null, matching the parameter that Execute receives.
            Control.Enabled = PresenterCommand.CanExecute(null);
        }


        private void control_Click(object sender, EventArgs e)
        {
            Execute(null);
        }
    }
}
