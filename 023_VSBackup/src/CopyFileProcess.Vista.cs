namespace VSBackup
{
    public partial class CopyFileProcess
    {
        /// <summary>
        /// The snapshot copy on Vista and later: Snapshot picks the Vista VSS class itself, so the
        /// copy runs the same steps as on XP.
        /// </summary>
        private void VscsCopyVista()
        {
            VscsCopyXP();
        }
    }
}
