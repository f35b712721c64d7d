using System.Windows.Controls;

namespace VALSAFEN.UI.Shared.UserControls
{
    /// <summary>
    /// Schedule editor control that 039's BaremetalConfigUc places twice (full and incremental
    /// backup schedules). Nothing reads or sets a member of it yet.
    /// </summary>
    public class SchedulerUc : UserControl
    {
    }
}
