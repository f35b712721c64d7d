namespace VALSAFEN.SDK.Contracts.DataContracts
{
    /// <summary>
    /// Implemented by contracts that can report the identity they belong to.
    /// </summary>
    public interface IIdentityContainer
    {
        /// <summary>
        /// Returns identity information
        /// </summary>
        IdentityContract GetIdentity();
    }
}
