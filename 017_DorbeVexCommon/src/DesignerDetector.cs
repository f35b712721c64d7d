using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Common
{
    public static class DesignerDetector
    {
        /// <summary>
        /// True while a designer hosts the component (or a control that contains it), so that
        /// controls can skip what only makes sense at run time.
        /// </summary>
        public static bool IsComponentInDesignMode(IComponent component)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;

            for (var current = component; current != null; current = (current as Control)?.Parent)
            {
                if (current.Site != null && current.Site.DesignMode)
                    return true;
            }

            return false;
        }
    }
}
