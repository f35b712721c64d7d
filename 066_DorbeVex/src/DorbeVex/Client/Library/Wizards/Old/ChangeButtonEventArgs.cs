/*
 * Event data that names a wizard button and the enabled and visible state to give it. All three
 * values are fixed by the constructor and can only be read afterwards.
 */
using System;

namespace DorbeVex.Client.Library.UI.OldWizards
{
    public class ChangeButtonEventArgs : EventArgs
    {
        string _name;
        bool _enabled;
        bool _visible;

        /// <summary>
        /// Stores the values as given, without checking them; a null name stays null.
        /// </summary>
        public ChangeButtonEventArgs(string name, bool enabled, bool visible)
        {
            this._name = name;
            this._enabled = enabled;
            this._visible = visible;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
        }
    }
}
