/*
 * Notification outputs, with None as zero. Unknown and Syslog are aliases of None and SysLog.
 */
using System;

namespace Jalderia.Base
{
  [Serializable]
  public enum NotificationCollectorType
  {
    None,
    Smtp,
    SysLog,
    WinLog,
    File,
    Unknown = None,
    Syslog = SysLog,
  }
}
