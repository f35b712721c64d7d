namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Byte sized security level. The default value 0 is Regular.
    /// </summary>
    public enum SecurityType : byte
    {
        Regular,
        Ultrasafe,
        UltrasafeMax
    }
}
