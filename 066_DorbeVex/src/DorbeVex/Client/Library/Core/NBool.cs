namespace DorbeVex.Client.Library.Core {

    /// <summary>
    /// Represents null, true, false values
    /// </summary>
    public enum NBool : byte {

        /// <summary>
        /// unknown (or null)
        /// </summary>
        Null = 0,

        /// <summary>
        /// True
        /// </summary>
        True = 1,

        /// <summary>
        /// False
        /// </summary>
        False = 2
    }
}
