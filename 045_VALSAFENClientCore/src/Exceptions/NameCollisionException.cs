using System;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a container already holds a child with the added unit's name.
    /// </summary>
    [Serializable]
    public class NameCollisionException : VALSAFENException
    {
        public NameCollisionException(DataUnit parent, DataUnit added)
            : base(string.Format("There is already exists an object with name '{0}' in '{1}'", added.Name, parent.Path()))
        {
        }
    }
}
