namespace Rmb2.Interop.InternalTypes
{
    using Rmb2.Interop.InternalTypes.NativeEnums;

    /// <summary>
    /// The byte array field is not given a MarshalAs size.
    /// </summary>
    internal struct STORAGE_PROPERTY_QUERY
    {
        public STORAGE_PROPERTY_ID PropertyId;
        public STORAGE_QUERY_TYPE QueryType;
        public byte[] AdditionalParameters;
    }
}
