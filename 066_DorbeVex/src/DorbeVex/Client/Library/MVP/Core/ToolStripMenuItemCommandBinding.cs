/*
 * Ties a menu item to a PresenterCommand. A click executes the command with a null parameter, and
 * the overrides copy the command's state onto the item: CanExecute into Enabled, and for checked
 * commands IsChecked into Checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.MVP.Core
{
    /// <summary>
    /// Binding a ToolStripMenuItem to a PresenterCommand.
    /// </summary>
    public class ToolStripMenuItemCommandBinding : PresenterCommandBinding
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="menuItem">Parameter <see cref="ToolStripMenuItem"/>.</param>
        /// <param name="presenterCommand"><see cref="PresenterCommand"/>.</param>
        public ToolStripMenuItemCommandBinding(ToolStripMenuItem menuItem, PresenterCommand presenterCommand)
            : base(menuItem, presenterCommand)
        {
            menuItem.Click += new EventHandler(menuItem_Click);
        }

        /// <summary>
        /// Gets <see cref="ToolStripMenuItem"/>.
        /// </summary>
        public ToolStripMenuItem ToolStripMenuItem
        {
            get { return Target as ToolStripMenuItem; }
        }

        protected override void OnCommandCanExecuteChanged()
        {
            // Uses the same null parameter as the click handler, so the enabled state matches what
            // a click would test.
            ToolStripMenuItem.Enabled = PresenterCommand.CanExecute(null);
        }

        protected override void OnCommandPropertyChanged(PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
				// Other property names are ignored, and commands that are not
				// CheckedPresenterCommand leave Checked untouched.
				case "IsChecked":
					if (PresenterCommand is CheckedPresenterCommand)
					{
						ToolStripMenuItem.Checked =
							((CheckedPresenterCommand)PresenterCommand).IsChecked.Value;
					}
					break;
            }
        }

        private void menuItem_Click(object sender, EventArgs e)
        {
            Execute(null);
        }
    }
}
