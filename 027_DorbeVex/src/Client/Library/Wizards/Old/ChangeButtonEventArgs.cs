/*
 * Carries a request to change one wizard button: the button's name and whether it should be
 * enabled and visible. All three values are fixed at construction and exposed only through
 * read-only properties.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    using System;

    public class ChangeButtonEventArgs : EventArgs
    {
        private readonly bool _enabled;
        private readonly string _name;
        private readonly bool _visible;

        public ChangeButtonEventArgs(string name, bool enabled, bool visible)
        {
            this._name = name;
            this._enabled = enabled;
            this._visible = visible;
        }

        /// <summary>
        /// Name is stored as given, and null is not rejected.
        /// </summary>
        public string Name {
            get
            {
                return this._name;
            }
        }

        public bool Enabled {
            get
            {
                return this._enabled;
            }
        }

        public bool Visible {
            get
            {
                return this._visible;
            }
        }
    }
}
