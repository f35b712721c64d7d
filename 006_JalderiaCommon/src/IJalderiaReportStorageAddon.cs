using System.Collections.Generic;
using System.Collections;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    /// <summary>
    /// Зарезервированный тип аддона для работы отчетов.
    /// </summary>
    public interface IJalderiaReportStorageAddon : IJalderiaStorageAddon
    {
        /// <summary>
        /// Each Hashtable in the list holds one row of report data.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        List<Hashtable> GetReportData(JalderiaReportType reportType);
    }
}
