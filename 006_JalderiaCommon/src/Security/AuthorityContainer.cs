/*
 * Serializable base class that gives authority objects an identifier, a name, and a permission
 * that only derived classes may set; ToString shows the name and guid.
 */
using System;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Base holder for authority objects
    /// </summary>
    [Serializable]
    public class AuthorityContainer
    {
        public Guid Guid { get; set; }

        public String Name { get; set; }

        public Permission Permission { get; protected set; }

        public override string ToString()
        {
            return string.Concat("Container: Name = [", Name, "], Guid = [", Guid, "]");
        }
    }
}
