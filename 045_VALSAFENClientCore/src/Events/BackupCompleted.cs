/*
 * Defines the bus event for a finished backup and its immutable payload of user, backup type,
 * summary and optional exception; ErrorMessage yields that exception's message, or null when none
 * was given.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupCompleted : Event<BackupCompletedArgs>
    {
    }

    public class BackupCompletedArgs
    {
        public BackupCompletedArgs(string username,  BackupType type, string summary, Exception error = null)
        {
            Username = username;
            Type = type;
            Summary = summary;
            Error = error;
        }

        public string Username { get; }
        public BackupType Type { get; }
        public string Summary { get; }
        public Exception Error { get; }

        public string ErrorMessage => Error?.Message;
    }
}
