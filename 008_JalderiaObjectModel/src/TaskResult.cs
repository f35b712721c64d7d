/*
 * Serializable task results: a base with target, status, error and event id, a backup variant with
 * type, sizes and destination, and an agent variant with a plugin name.
 */
using System;

using Jalderia.Base.Storage;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class TaskResult
    {
        public string TargetName { get; set; }

        public string[] TargetPath { get; set; }

        public TaskResultStatus ResultStatus { get; set; }

        public Exception Error { get; set; }

        public Int64 EventOid { get; set; }

        /// <summary>
        /// A null or whitespace target and a null error both print as a dash; for example, target
        /// db1 with EventOid 42 and no error ends in eventOid: 42; error: -.
        /// </summary>
        public override string ToString()
        {
            return string.Format("target: {0}; status: {1}; eventOid: {2}; error: {3}",
                                                   String.IsNullOrWhiteSpace(TargetName) ? "-" : TargetName,
                                                   ResultStatus,
                                                   EventOid,
                                                   Error == null ? "-" : Error.Message);
        }
    }

    [Serializable]
    public class BackupTaskResult : TaskResult
    {
        public BackupType BackupType { get; set; }

        public UInt64 ImageSize { get; set; }

        public UInt64 TotalSize { get; set; }

        public string Destination { get; set; }
    }

    [Serializable]
    public class AgentTaskResult : BackupTaskResult
    {
        public string PluginName { get; set; }

        public override string ToString()
        {
            // The plugin is appended after the base text, so a null PluginName leaves nothing
            // after plugin:.
            return string.Format("{0}; plugin: {1}", base.ToString(), PluginName);
        }
    }
}
