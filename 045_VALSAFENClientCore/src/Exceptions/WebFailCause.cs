namespace VALSAFEN.Client.Core.Exceptions
{
    public enum WebFailCause : byte
    {
        /// <summary>
        /// Unknown is for any web exception not related with connection failure
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Values are byte backed and stored; append new causes only at the end.
        /// </summary>
        TimedOut,
        /// <summary>
        /// Also used when server is not responding
        /// </summary>
        ConnectionWasDroped,
        /// <summary>
        /// Applies for about "503 Service Unavailable" WebException that signals about high-load or a planned maintenance
        /// </summary>
        HighLoadOrMaintenance,
        NameResolutionFailed
    }
}
