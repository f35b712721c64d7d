namespace DorbeVex.Client.Library.Core.Jallero
{
    /// <summary>
    /// Where IJalleroISOBuilder.Build writes the boot image: an ISO file or a removable drive.
    /// </summary>
    public abstract class JalleroISOLocation
    {
    }

    public class JalleroISOFile : JalleroISOLocation
    {
        public JalleroISOFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class JalleroISOFlashDrive : JalleroISOLocation
    {
        public JalleroISOFlashDrive(USBDriveInfo drive)
        {
            Drive = drive;
        }

        public USBDriveInfo Drive { get; private set; }
    }
}
