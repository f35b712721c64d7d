/*
 * Serializable snapshot of a computer's software: operating system details, bitness, time zone,
 * domain or workgroup, an application list, a description and a log path. Its reference fields
 * default to null.
 */
using System;
using Jalderia.Base;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaSoftwareInfo
    {
        public ComputerOperatingSystem operatingSystem;
        public bool is64BitOperatingSystem;
        public bool isWorkStation;
        public ComputerTimeZoneInfo timeZoneInfo;
        public string domain;
        public string workgroup;
        public JalderiaApplicationInfo[] applications;
        public OsVersion osVersion;
        public string machineDescription;
        public bool isRecoveryEnvironment;
        public string logPath;
    }
}
