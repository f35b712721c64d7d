/*
 * Holds the account a job runs for and defines job equality. Two parameter objects are equal only
 * if they have the same runtime type and the same account credentials.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio.Jobs
{
    public class JobParams
    {
        public JobParams()
        {
        }

        public Account Account { get; set; }

        /// <summary>
        /// Derived parameter types can override this to compare more fields. Equals only calls it
        /// for objects of the same runtime type.
        /// </summary>
        public virtual bool IsSameRequest(JobParams other)
        {
            return Account.Credentials.Equals(other.Account.Credentials);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (GetType() != obj.GetType()) return false;

            return IsSameRequest((JobParams)obj);
        }

        public override int GetHashCode()
        {
            // The hash uses only the credentials, which matches the base comparison in
            // IsSameRequest.
            return Account.Credentials.GetHashCode();
        }
    }
}
