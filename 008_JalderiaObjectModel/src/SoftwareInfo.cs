/*
 * Serializable description of a computer's software environment: operating system, bitness,
 * workstation and recovery-environment flags, time zone, domain or workgroup, installed
 * applications, OS version, description and log path. Every setter is internal, so only code in
 * this assembly fills it in, and properties that are never set stay at their defaults, such as
 * null for Applications.
 */
using System;
using System.Collections.Generic;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
	[Serializable]
	public class SoftwareInfo
    {
        public ComputerOperatingSystem OperatingSystem
        {
            get;
            internal set;
        }

        public bool Is64BitOperatingSystem
        {
            get;
            internal set;
        }

        public bool IsWorkStation
        {
            get;
            internal set;
        }

        public bool IsRecoveryEnvironment
        {
            get;
            internal set;
        }

        public ComputerTimeZoneInfo TimeZoneInfo
        {
            get;
            internal set;
        }

        public string Domain
        {
            get;
            internal set;
        }

        public string Workgroup
        {
            get;
            internal set;
        }

        public IEnumerable<AgentApplication> Applications
        {
            get;
            internal set;
        }

        public OsVersion OsVersion
        {
            get;
            internal set;
        }

        public string MachineDescription
        {
            get;
            internal set;
        }

        public string LogPath
        {
            get;
            internal set;
        }
	}
}
