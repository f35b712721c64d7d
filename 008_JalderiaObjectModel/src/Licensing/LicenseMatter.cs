/*
 * Serializable kinds of licensed items, numbered upward in order from None at 0, so Workstation is
 * 1, Server is 2 and ChangedFilesTracking is 22.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    [Serializable()]
    public enum LicenseMatter
    {
        None = 0,
        Workstation,
        Server,
        Mailbox,
        Database,
        Socket,
        EsxAgent,
        SibStorage,
        VimVolumeApp,
        NfsVirtualizer,
        EsxVirtualizer,
        EsxStorage,
        RemoteStorage,
        RemovableStorage,
        HyperVBackup,
        SimpleBackup,
        SyslogCollector,
        SmtpCollector,
        WinlogCollector,
        MsSqlServerApp,
        ExchangeApplication,
        Archiving,
        ChangedFilesTracking
    }
}
