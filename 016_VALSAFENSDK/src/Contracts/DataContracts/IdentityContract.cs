/*
 * Wraps an SDK token as a value object: equality and hashing use only SdkToken, and explicit casts
 * convert to and from the raw string.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class IdentityContract : IIdentityContainer
    {
        [DataMember]
        public string SdkToken { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The type must match exactly, so an instance of a subclass never equals an
            // IdentityContract, even when both hold the same token.
            if (obj.GetType() != typeof(IdentityContract))
                return false;

            return string.Equals(this.SdkToken, ((IdentityContract)obj).SdkToken);
        }

        public override int GetHashCode()
        {
            string keyValue = this.SdkToken;
            // Null and empty tokens both hash to 0, and they compare as unequal while sharing that
            // hash.
            if (string.IsNullOrEmpty(keyValue))
                return 0;
            return keyValue.GetHashCode();
        }

        public IdentityContract GetIdentity()
        {
            return this;
        }

        public static explicit operator string(IdentityContract identityContract) 
        {
            // Casting a null contract throws NullReferenceException.
            return identityContract.SdkToken;
        }

        public static explicit operator IdentityContract(string sdkToken)
        {
            return new IdentityContract() { SdkToken = sdkToken };
        }
    }

}
