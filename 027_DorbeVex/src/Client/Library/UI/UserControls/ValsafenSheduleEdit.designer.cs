using System.ComponentModel;

namespace DorbeVex.Client.Library.UI.UserControls
{
    partial class ValsafenSheduleEdit
    {
        private Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
