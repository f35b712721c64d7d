/*
 * Groups disks under a computer name. disks starts null and is replaced by the array that
 * Global.Attach returns, so Disks is null until AddDisk is first called.
 */
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    public class SmallBackup
    {
        private string computerName;
        private Disk[] disks;

        public SmallBackup(string ComputerName)
        {
            this.computerName = ComputerName;
        }

        public string ComputerName
        {
            get { return computerName; }
        }

        public Disk[] Disks
        {
            get { return disks; }
        }

        public void AddDisk(Disk disk)
        {
            disks = (Disk[])Global.Attach(disks, disk, typeof(Disk));
        }
    }
}
