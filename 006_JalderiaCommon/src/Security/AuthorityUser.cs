/*
 * Authority user holding a permission and a list of role names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Holds authority user object
    /// </summary>
    [Serializable]
    public class AuthorityUser : AuthorityContainer
    {
        /// <summary>
        /// The new keyword hides the base property, so code that reads Permission through an
        /// AuthorityContainer reference gets the base value, not this one.
        /// </summary>
        public new Permission Permission { get; set; }

        private IEnumerable<String> userRoles;
        public IEnumerable<String> UserRoles
        {
            get { return userRoles; }
            // ToArray copies the given sequence, so later changes to the caller's collection are
            // not seen through UserRoles.
            set { userRoles = value.ToArray(); }
        }
    }
}
