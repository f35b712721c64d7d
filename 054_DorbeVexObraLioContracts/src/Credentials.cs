/*
 * Login data carried by requests, which may also hold the credentials of an executor acting for
 * the account. Equality is by value. Login compares case-insensitively, Password and AuthToken
 * compare exactly, and null counts the same as empty. GetHashCode upper-cases Login and maps null
 * to empty, so objects that differ only in login case or in null versus empty hash alike.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DebuggerDisplay("{Login}")]
    [DataContract]
    public sealed class Credentials : IEquatable<Credentials>
    {
        public Credentials()
        {
        }

        /// <summary>
        /// A null executor leaves Login, Password and AuthToken null.
        /// </summary>
        public Credentials(ExecutorCredentials executor)
        {
            // Only Login, Password and AuthToken are copied. Executor stays null and IsBySso stays
            // false.
            this.Login = executor?.Login;
            this.Password = executor?.Password;
            this.AuthToken = executor?.AuthToken;
        }

        [DataMember(IsRequired = true)]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string AuthToken { get; set; }

        [DataMember]
        public ExecutorCredentials Executor { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a false IsBySso is left off the wire, and a missing value
        /// reads back as false.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool IsBySso { get; set; }

        /// <summary>
        /// Password null with AuthToken set gives true. Both set gives false, and so does AuthToken
        /// null.
        /// </summary>
        public bool IsByServerAuthToken => string.IsNullOrEmpty(this.Password) && !string.IsNullOrEmpty(this.AuthToken);

        public bool Equals(Credentials other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // IsBySso plays no part here, so two objects that differ only in that flag are equal.
            // A null Executor equals one whose three fields are null or empty, because the ?.
            // chains yield null on that side.
            if (Equals(this.Login, other.Login, StringComparison.InvariantCultureIgnoreCase)
                && Equals(this.Password, other.Password)
                && Equals(this.AuthToken, other.AuthToken)
                && Equals(this.Executor?.Login, other.Executor?.Login, StringComparison.InvariantCultureIgnoreCase)
                && Equals(this.Executor?.Password, other.Executor?.Password)
                && Equals(this.Executor?.AuthToken, other.Executor?.AuthToken))
            {
                return true;
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The class is sealed, so this check only turns away objects of other types.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((Credentials)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = (this.Login ?? string.Empty).ToUpperInvariant().GetHashCode();
            hashCode = (hashCode * 397) ^ (this.Password ?? string.Empty).GetHashCode();
            hashCode = (hashCode * 397) ^ (this.AuthToken ?? string.Empty).GetHashCode();

            if (this.Executor != null)
            {
                hashCode = (hashCode * 397) ^ (this.Executor.Login ?? string.Empty).ToUpperInvariant().GetHashCode();
                hashCode = (hashCode * 397) ^ (this.Executor.Password ?? string.Empty).GetHashCode();
                hashCode = (hashCode * 397) ^ (this.Executor.AuthToken ?? string.Empty).GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Calls that pass two strings resolve to these private overloads rather than to
        /// object.Equals. Both treat null and empty as equal before falling back to string.Equals.
        /// </summary>
        private static bool Equals(string a, string b, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return true;
            }

            return string.Equals(a, b, comparison);
        }

        private static bool Equals(string a, string b)
        {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return true;
            }

            return string.Equals(a, b);
        }
    }
}
