using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Device
{
    /// <summary>
    /// Values are pinned from 0 to 2 and stored per device, so changing a number changes the
    /// caching level of existing devices. Each level keeps more data than the one before, and
    /// RetransferFile also keeps the backup data so a moved file can be sent again.
    /// </summary>
    [DataContract(Namespace = "dorbevex.com")]

    /// <summary>
    /// Enumerates a device's caching level.
    /// </summary>
    public enum DeviceCachingLevels
    {
        // Gets or sets the caching level of the device (always using moved data
        // during normal bakcups).
        [EnumMember]
        Intellicache = 0,
        // Gets or sets the caching level of the device (save SourceMetadata and
        // TargetMetadata attached to the client URL, always using moved data during
        // normal backups).
        [EnumMember]
        BinaryCompression = 1,
        // Gets or sets the caching level of the device ("Retransfer file" backup setting). 
        // The device always saves the SourceMetadata attached to the client URL 
        // and the TargetMetadata attached to the client URL and the backup data file
        // (when device moves a file, it attaches the file's backup data to the client URL,
        // which allows then the device to retransfer the file).
        [EnumMember]
        RetransferFile = 2,
        // Levels the client applies (always cache / never use IntelliCache); the server's numbers
        // for them are not known, so they follow on.
        [EnumMember]
        AlwaysActive = 3,
        [EnumMember]
        NeverUseIntelliCache = 4,
        // The client's name for Intellicache (not on the wire).
        [XmlIgnore]
        IntelliCache = Intellicache,
    }
}
