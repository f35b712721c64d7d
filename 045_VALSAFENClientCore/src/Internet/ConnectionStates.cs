namespace VALSAFEN.Client.Core.Internet
{
    public enum ConnectionStates
    {
        /// <summary>
        /// None means no check has run yet.
        /// </summary>
        None,
        /// <summary>
        /// Which mean that ping is not possible, but we should not yet init repairing the connection
        /// </summary>
        Unknown,
        Connected,
        Disconnected
    }
}
