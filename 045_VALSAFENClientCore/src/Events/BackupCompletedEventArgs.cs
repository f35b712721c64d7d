/*
 * EventArgs for a finished backup; user and type are fixed at construction, while a handler can
 * set AfterCompleteAction afterwards.
 */
using System;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupCompletedEventArgs : EventArgs
    {
        public BackupCompletedEventArgs(string userName, BackupType backupType)
        {
            UserName = userName;
            BackupType = backupType;
        }

        public string UserName { get; }
        public BackupType BackupType { get; }
        public AfterCompleteActions AfterCompleteAction { get; set; }
    }
}
