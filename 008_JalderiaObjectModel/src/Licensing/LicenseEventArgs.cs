/*
 * Event arguments that pair a License with the Guid of a computer.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    public class LicenseEventArgs : EventArgs
    {
        #region public properties

        public Guid ComputerId { get; set; }

        public License License { get; set; }
        
        #endregion

    }
}
