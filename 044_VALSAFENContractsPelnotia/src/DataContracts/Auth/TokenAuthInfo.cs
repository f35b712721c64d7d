using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.SharedEverywhere.Exstensions;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Token authentication info
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class TokenAuthInfo
    {
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        [DataMember(IsRequired = false)]
        public UserNameAndType User { get; set; }

        /// <summary>
        /// Gets or sets the input data.
        /// </summary>
        /// <value>
        /// The input data.
        /// </value>
        [DataMember(IsRequired = false)]
        public InputData InputData { get; set; }

        /// <summary>
        /// Gets or sets the config data.
        /// </summary>
        /// <value>
        /// The config data.
        /// </value>
        [DataMember(IsRequired = false)]
        public ConfigData ConfigData { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has executor.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has executor; otherwise, <c>false</c>.
        /// </value>
        public bool HasExecutor
        {
            // IfNull guards both levels, so a missing InputData or ExecutorUser yields no executor
            // instead of throwing.
            get { return !string.IsNullOrWhiteSpace(InputData.IfNull().ExecutorUser.IfNull().Name); }
        }

        /// <summary>
        /// Gets the name of the user for MFA.
        /// </summary>
        /// <value>
        /// The name of the user for MFA.
        /// </value>
        public string UserNameForMfa
        {
            // An executor, when present, takes precedence over User; the name is lowercased, and
            // null becomes an empty string.
            get { return NormalizeString(HasExecutor ? InputData.ExecutorUser.Name : User.IfNull().Name); }
        }

        /// <summary>
        /// Gets the type of the MFA account.
        /// </summary>
        /// <value>
        /// The type of the MFA account.
        /// </value>
        public MfaAccountType MfaAccountType
        {
            // Same executor-first rule as UserNameForMfa; every type other than BackupAccount maps
            // to ApplicationUser.
            get
            {
                var type = HasExecutor ? InputData.ExecutorUser.Type : User.IfNull().Type;
                return type == AuthenticationTokenType.BackupUser
                           ? MfaAccountType.BackupAccount
                           : MfaAccountType.ApplicationUser;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenAuthInfo"/> class.
        /// </summary>
        public TokenAuthInfo()
        {
            // Builds the nested parts so that members can be read without null checks;
            // TokenUserExtraData is left null.
            ConfigData = new ConfigData {ConfigDataForMfa = new ConfigDataForMfa()};
            InputData = new InputData();
            User = new UserNameAndType();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenAuthInfo"/> class.
        /// </summary>
        /// <param name="tokenType">Type of the token.</param>
        /// <param name="userName">Name of the user.</param>
        public TokenAuthInfo(AuthenticationTokenType tokenType, string userName)
            : this()
        {
            // Replaces the empty user that this() set; the rest of the defaults are kept.
            User = new UserNameAndType {Name = userName, Type = tokenType};
        }


        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Overflow wraps here instead of throwing, as the running multiply-add is expected to
            // exceed int range.
            unchecked
            {
                // Classic 17/23 fold: each step is result*23 + fieldHash, so field order changes
                // the hash.
                const int HashingBase = 17;
                const int HashingMultiplier = 23;

                var result = HashingBase;
                // IfNull stands in for missing parts, so a partly built or deserialized instance
                // hashes without throwing.
                var user = User.IfNull();
                var inputData = InputData.IfNull();
                var executor = inputData.ExecutorUser.IfNull();
                var effective = inputData.EffectiveUser.IfNull();
                var configData = ConfigData.IfNull();
                var configDataForMfa = configData.ConfigDataForMfa.IfNull();
                // Names are lowercased first, so "Bob" and "bob" hash alike, in line with the
                // case-insensitive name check in Equals.
                result = (result*HashingMultiplier) + NormalizeString(user.Name).GetHashCode();
                result = (result*HashingMultiplier) + NormalizeString(executor.Name).GetHashCode();
                result = (result*HashingMultiplier) + NormalizeString(effective.Name).GetHashCode();
				// Enum types are folded in as ints; the same name with a different token type
				// gives a different hash.
				result = (result * HashingMultiplier) + ((int)user.Type).GetHashCode();
				result = (result * HashingMultiplier) + ((int)executor.Type).GetHashCode();
				result = (result * HashingMultiplier) + ((int)effective.Type).GetHashCode();
                result = (result*HashingMultiplier) + NormalizeString(configDataForMfa.MfaServiceUrl).GetHashCode();
                result = (result*HashingMultiplier) + inputData.DeviceId.GetHashCode();
                result = (result * HashingMultiplier) + inputData.DeviceAuthDuration.GetHashCode();
                // A null flag hashes as the empty string, so null and false stay distinct.
                result = (result*HashingMultiplier) +
                         (configData.IsMfaEnabled.HasValue ? configData.IsMfaEnabled.Value.GetHashCode() : "".GetHashCode());
                result = (result*HashingMultiplier) +
                         (configData.AllowMfaPdException.HasValue
                              ? configData.AllowMfaPdException.Value.GetHashCode()
                              : "".GetHashCode());
                // Only AllowTotpPdException is taken from TokenUserExtraData; EntityId and
                // AllowMfaPdException there do not affect the hash.
                result = (result*HashingMultiplier) + configDataForMfa.TokenUserExtraData.IfNull().AllowTotpPdException.GetHashCode();
                result = (result*HashingMultiplier) + (configDataForMfa.TotpSecretEncryptedForMfa ?? "").GetHashCode();
                result = (result * HashingMultiplier) + inputData.ServerName.IfNull("").GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Normalizes the string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns></returns>
        private string NormalizeString(string str)
        {
            // Treats null as empty and lowercases with the current culture.
            return (str??"").ToLower();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as TokenAuthInfo);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(TokenAuthInfo other)
        {
            // Same reference short-circuits before any hashing.
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            // Lowercased names with null as empty, the same normalisation NormalizeString applies.
            var thisUserName = User.IfNull().Name.IfNull("").ToLower();
            var otherUserName = other.User.IfNull().Name.IfNull("").ToLower();

            // Equality rests mostly on the hash covering users, device, settings and server; a
            // matching name and DeviceId are checked again on top.
            return other.GetHashCode() == GetHashCode() && Equals(thisUserName, otherUserName) &&
                   Equals(InputData.IfNull().DeviceId, other.InputData.IfNull().DeviceId);
        }
    }
}
