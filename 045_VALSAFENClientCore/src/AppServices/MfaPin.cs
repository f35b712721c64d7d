namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    /// Container of Multi-factor authentications pin code and it's type.
    /// </summary>
    public class MfaPin
    {
        public MfaPin(string pin, MfaPinType type)
        {
            this.Pin = pin;
            this.Type = type;
        }

        /// <summary>
        /// Pin string, like 123456.
        /// </summary>
        public string Pin { get; }

        /// <summary>
        /// MFA pin type
        /// </summary>
        public MfaPinType Type { get; }

        #region Implicit cast operator overloading.

        /// <summary>
        /// Lets an MfaPin be used as a string; a null MfaPin becomes a null string.
        /// </summary>
        public static implicit operator string(MfaPin pin)
        {
            return pin?.Pin;
        }

        #endregion
    }
}
