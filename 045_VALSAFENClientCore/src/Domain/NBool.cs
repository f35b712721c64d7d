namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Byte sized tri-state. The default value 0 is Null, so an unset field reads as unknown.
    /// </summary>
    public enum NBool : byte
    {
        Null,
        True,
        False

    }
}
