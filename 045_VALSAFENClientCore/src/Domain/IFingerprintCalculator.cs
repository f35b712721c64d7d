namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Builds the fingerprint that is compared to find changed units.
    /// </summary>
    public interface IFingerprintCalculator
    {
        /// <summary>
        /// Called once per data unit. The result refers back to that unit.
        /// </summary>
        Fingerprint Compute(DataUnit unit);
    }
}
