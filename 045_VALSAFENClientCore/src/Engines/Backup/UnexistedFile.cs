/*
 * Describes a file that is not read from disk. Size and ModificationTime become plain settable
 * stored properties in place of the base's disk-reading getters and throwing setters.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public sealed class UnexistedFile : BackupsetFile
    {
        public UnexistedFile(string name) : base(name)
        {
        }

        public UnexistedFile(string name, long size, DateTime modifyTimeUtc) : base(name, size, modifyTimeUtc)
        {
        }

        public override long Size { get; set; }

        public override DateTime ModificationTime { get; set; }
    }
}
