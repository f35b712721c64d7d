/*
 * Serializable directory computer entry that adds a domain description, operating system text and
 * an account-control value to the shared base fields.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public class Computer : AdItemBase
    {
        public string DomainDescription { get; set; }

        public string OperatingSystem { get; set; }

        public UserAccountControl AccountControl { get; set; }
    }
}
