/*
 * Serializable directory user entry that adds an email address and first, middle and last names to
 * the shared base fields.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public class User : AdItemBase
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }
    }
}
