using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// A backup policy selects nothing to back up; an empty set is an error, not a backup that does
    /// nothing.
    /// </summary>
    [Serializable]
    public class EmptyBackupSetException : VALSAFENException
    {
        public EmptyBackupSetException() : base("The backup set is empty.")
        {
        }

        public EmptyBackupSetException(string message) : base(message)
        {
        }
    }
}
