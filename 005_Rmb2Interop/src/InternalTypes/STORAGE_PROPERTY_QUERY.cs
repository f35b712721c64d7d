namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;
    using Rmb2.Interop.InternalTypes.NativeEnums;

    /// <summary>
    /// The byte array field is marshaled inline with the size of the native array.
    /// </summary>
    internal struct STORAGE_PROPERTY_QUERY
    {
        public STORAGE_PROPERTY_ID PropertyId;
        public STORAGE_QUERY_TYPE QueryType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] AdditionalParameters;
    }
}
