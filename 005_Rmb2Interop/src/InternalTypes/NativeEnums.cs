namespace Rmb2.Interop.InternalTypes.NativeEnums
{
    // Windows storage API enumerations (winioctl.h), as IOCTL_STORAGE_QUERY_PROPERTY takes and
    // returns them; only the members the code names.

    internal enum STORAGE_PROPERTY_ID
    {
        StorageDeviceProperty = 0,
    }

    internal enum STORAGE_QUERY_TYPE
    {
        PropertyStandardQuery = 0,
    }

    internal enum STORAGE_BUS_TYPE
    {
        BusType1394 = 0x4,
        BusTypeUsb = 0x7,
        BusTypeSd = 0xC,
        BusTypeMmc = 0xD,
    }

    internal enum MEDIA_TYPE
    {
        RemovableMedia = 0xB,
    }
}
