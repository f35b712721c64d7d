/*
 * Task record with its timestamps kept as strings. Its namespace ends in KVM, not Kvm, so it is a
 * separate namespace from the other DTOs.
 */
namespace VALSAFEN.Contracts.BackupServer.KVM
{
    public class KvmTaskDto
    {
        public string uuid { get; set; }

        public KvmTaskStatus status { get; set; }

        public string queued { get; set; }

        public string started { get; set; }

        public string finished { get; set; }

        public string eviction { get; set; }
    }
}
