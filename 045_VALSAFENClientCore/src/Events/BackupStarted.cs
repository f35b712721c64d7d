/*
 * Defines the bus event for a started backup and its read-only payload of backup type, login, job
 * name and backup session id, held in readonly fields and exposed through getter-only properties.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Events
{
    public class BackupStarted : Event<BackupStartedArgs>
    {
    }

    public class BackupStartedArgs
    {
        private readonly BackupType _backupType;
        private readonly string _login;
        private readonly string _jobName;
        private readonly Guid _backupSessionId;

        /// <summary>
        /// Nothing is validated, so a null login or job name and Guid.Empty pass through to
        /// subscribers unchanged.
        /// </summary>
        public BackupStartedArgs(BackupType backupType, string login, string jobName, Guid backupSessionId)
        {
            _backupType = backupType;
            _login = login;
            _jobName = jobName;
            _backupSessionId = backupSessionId;
        }

        public BackupType Type
        {
            get
            {
                return _backupType;
            }
        }

        public string Login
        {
            get
            {
                return _login;
            }
        }

        public string JobName
        {
            get
            {
                return _jobName;
            }
        }

        public Guid BackupSessionId
        {
            get
            {
                return _backupSessionId;
            }
        }
    }
}
