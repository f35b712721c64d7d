using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// Binds a ToolStripButton to a CheckedCommand or WinFormsCommand.
    /// Adapts the CanExecute state of the command.
    /// </summary>
    public class ToolStripButtonCommandBinding : PresenterCommandBinding
    {

        /// <summary>
        /// Create an instance of <see cref="ToolStripButtonCommandBinding"/>.
        /// </summary>
        /// <param name="toolStripButton">The toolStrip button to bind.</param>
        /// <param name="presenterCommand"><see cref="PresenterCommand"/>.</param>
        public ToolStripButtonCommandBinding(ToolStripButton toolStripButton, PresenterCommand presenterCommand)
            : base(toolStripButton, presenterCommand)
        {
            // The handler is a lambda, so it cannot be unsubscribed by reference later.
            toolStripButton.Click += (s, e) => Execute(null);
        }

        /// <summary>
        /// Gets the ToolStripButton.
        /// </summary>
        public ToolStripButton ToolStripButton
        {
            get { return Target as ToolStripButton; }
        }

        protected override void OnCommandCanExecuteChanged()
        {
            ToolStripButton.Enabled = PresenterCommand.CanExecute(null);
        }

        /// <summary>
        /// Only the IsChecked property is mirrored. The button's check state follows the command
        /// only when the command is a CheckedCommand.
        /// </summary>
        protected override void OnCommandPropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsChecked":
                    if (PresenterCommand is CheckedPresenterCommand)
                    {
                        // IsChecked.Value throws if the nullable IsChecked has no value.
                        ToolStripButton.Checked = ((CheckedPresenterCommand)PresenterCommand).IsChecked.Value;
                    }
                    break;
            }
        }
    }
}
