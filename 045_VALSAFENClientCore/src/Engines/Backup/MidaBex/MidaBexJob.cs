using System;
using System.Collections.Generic;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.MidaBex
{
    /// <summary>
    /// One MidaBex backup job as the watcher follows it: its id, its description as the job's
    /// name, the volumes it backs up and the image names it reports while it runs. The status is
    /// set when the job ends.
    /// </summary>
    public class MidaBexJob
    {
        private readonly List<string> _imageNames = new List<string>();

        public MidaBexJob(Guid id, string name, string[] volumes)
        {
            Id = id;
            Name = name;
            Volumes = volumes ?? new string[0];
        }

        public Guid Id { get; }

        public string Name { get; }

        public string[] Volumes { get; }

        public IEnumerable<string> ImageNames => _imageNames;

        public MidaBexJobStatus Status { get; set; }

        public BackupType BackupType => BackupType.MidaBexBackup;

        public void AddImageName(string imageName)
        {
            _imageNames.Add(imageName);
        }
    }

    public static class MidaBexJobStatusExtensions
    {
        public static string Name(this MidaBexJobStatus status)
        {
            return Enum.GetName(typeof(MidaBexJobStatus), status) ?? status.ToString();
        }
    }
}
